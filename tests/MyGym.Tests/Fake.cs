using System;
using System.Reflection;

namespace MyGym.Tests
{
    /// <summary>
    /// A test double for any interface: every call goes to one handler, which gets the method
    /// name and the arguments; a null answer (or unset out value) of a value type becomes that type's default.
    /// </summary>
    public class Fake<T> : DispatchProxy where T : class
    {
        private Func<string, object[], object> handler;

        public static T With(Func<string, object[], object> handler)
        {
            var proxy = Create<T, Fake<T>>();
            ((Fake<T>) (object) proxy).handler = handler;
            return proxy;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            var result = handler(method.Name, args);
            // An out or ref value the handler leaves unset becomes its type's default too.
            var parameters = method.GetParameters();
            for (var i = 0; i < parameters.Length; i++)
            {
                var type = parameters[i].ParameterType;
                if (type.IsByRef && args[i] == null && type.GetElementType().IsValueType)
                {
                    args[i] = Activator.CreateInstance(type.GetElementType());
                }
            }
            if (result == null && method.ReturnType.IsValueType && method.ReturnType != typeof(void))
            {
                return Activator.CreateInstance(method.ReturnType);
            }
            return result;
        }
    }
}
