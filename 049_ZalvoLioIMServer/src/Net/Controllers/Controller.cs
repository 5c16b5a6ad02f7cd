using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace ZalvoLio.Frame.Net.Controllers
{
    /// <summary>
    /// 按消息类型分派消息：Register 登记处理对象中形如 void X(IChannel channel, T message) 的
    /// 公共实例方法，Invoke 把消息交给登记在其类型 T 下的方法。
    /// </summary>
    public static class Controller
    {
        private class Handler
        {
            public object Target;
            public MethodInfo Method;
        }

        private static readonly ConcurrentDictionary<Type, Handler> mHandlers = new ConcurrentDictionary<Type, Handler>();

        /// <summary>
        /// 登记 handler 的处理方法；同一消息类型再次登记时，后登记的取代先前的。
        /// </summary>
        public static void Register(object handler)
        {
            foreach (MethodInfo method in handler.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                ParameterInfo[] ps = method.GetParameters();
                if (method.ReturnType != typeof(void) || method.IsGenericMethodDefinition || ps.Length != 2
                    || ps[0].ParameterType != typeof(IChannel) || ps[1].ParameterType.IsByRef)
                {
                    continue;
                }
                mHandlers[ps[1].ParameterType] = new Handler() { Target = handler, Method = method };
            }
        }

        /// <summary>
        /// 调用消息类型对应的处理方法；没有登记的类型被忽略。处理方法抛出的异常原样抛出。
        /// </summary>
        public static void Invoke(IChannel channel, object message)
        {
            Handler handler;
            if (message == null || !mHandlers.TryGetValue(message.GetType(), out handler))
            {
                return;
            }
            try
            {
                handler.Method.Invoke(handler.Target, new object[] { channel, message });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}
