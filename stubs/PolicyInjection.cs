// Stand-in for Enterprise Library's Policy Injection block, which no registry serves: the three
// call handler attributes this project puts on ServiceC and PolicyInjection.Wrap, which applies them.
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Microsoft.Practices.EnterpriseLibrary.PolicyInjection.CallHandlers;

namespace Microsoft.Practices.EnterpriseLibrary.PolicyInjection.CallHandlers
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CachingCallHandlerAttribute : Attribute
    {
        public readonly TimeSpan ExpirationTime;

        public CachingCallHandlerAttribute(int hours, int minutes, int seconds)
        {
            ExpirationTime = new TimeSpan(hours, minutes, seconds);
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class LogCallHandlerAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ExceptionCallHandlerAttribute : Attribute
    {
        public readonly string PolicyName;

        public ExceptionCallHandlerAttribute(string policyName)
        {
            PolicyName = policyName;
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.PolicyInjection
{
    public static class PolicyInjection
    {
        // One cache for every wrapped object: return values with the time they expire.
        static readonly ConcurrentDictionary<string, Tuple<object, DateTime>> cache = new ConcurrentDictionary<string, Tuple<object, DateTime>>();

        public static TInterface Wrap<TInterface>(object target)
        {
            return (TInterface)new InterceptingProxy(typeof(TInterface), target).GetTransparentProxy();
        }

        class InterceptingProxy : RealProxy
        {
            readonly object target;

            public InterceptingProxy(Type type, object target) : base(type)
            {
                this.target = target;
            }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                MethodInfo interfaceMethod = (MethodInfo)call.MethodBase;
                InterfaceMapping map = target.GetType().GetInterfaceMap(interfaceMethod.DeclaringType);
                MethodInfo method = map.TargetMethods[Array.IndexOf(map.InterfaceMethods, interfaceMethod)];

                CachingCallHandlerAttribute caching = method.GetCustomAttribute<CachingCallHandlerAttribute>();
                LogCallHandlerAttribute log = method.GetCustomAttribute<LogCallHandlerAttribute>();
                ExceptionCallHandlerAttribute policy = method.GetCustomAttribute<ExceptionCallHandlerAttribute>();

                string key = method.DeclaringType + " " + method + " (" + string.Join(", ", call.Args) + ")";
                Tuple<object, DateTime> cached;
                if (caching != null && cache.TryGetValue(key, out cached) && cached.Item2 > DateTime.Now)
                    return new ReturnMessage(cached.Item1, null, 0, call.LogicalCallContext, call);

                // In this stub the log handler writes to the console; the Enterprise Library log
                // handler writes entries through its Logging block instead.
                if (log != null)
                    Console.WriteLine("Log: calling " + method.Name);
                object result;
                try
                {
                    result = method.Invoke(target, call.Args);
                }
                catch (TargetInvocationException e)
                {
                    // The stub only prints the policy name and rethrows the inner exception, while
                    // the library's handler runs the named Exception Handling policy, which can
                    // also wrap, replace or swallow the exception.
                    if (policy != null)
                        Console.WriteLine("Exception policy " + policy.PolicyName + ": " + e.InnerException);
                    return new ReturnMessage(e.InnerException, call);
                }
                if (log != null)
                    Console.WriteLine("Log: " + method.Name + " returned " + result);
                if (caching != null)
                    cache[key] = Tuple.Create(result, DateTime.Now + caching.ExpirationTime);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
