/*
 * Extension methods that expose System.Type properties as same-named methods, each returning the
 * property of the given type unchanged. Because every method dereferences its argument, calling
 * one on a null Type throws NullReferenceException.
 */
namespace TinyIoC
{
    internal static class ReverseTypeExtender
    {
        public static bool IsClass(this System.Type type)
        {
            return type.IsClass;
        }
        public static bool IsAbstract(this System.Type type)
        {
            return type.IsAbstract;
        }
        public static bool IsInterface(this System.Type type)
        {
            return type.IsInterface;
        }
        public static bool IsPrimitive(this System.Type type)
        {
            return type.IsPrimitive;
        }
        public static bool IsValueType(this System.Type type)
        {
            return type.IsValueType;
        }
        public static bool IsGenericType(this System.Type type)
        {
            return type.IsGenericType;
        }
        public static bool IsGenericParameter(this System.Type type)
        {
            return type.IsGenericParameter;
        }
        public static bool IsGenericTypeDefinition(this System.Type type)
        {
            return type.IsGenericTypeDefinition;
        }
        /// <summary>
        /// Yields null for System.Object and for interface types, as Type.BaseType does, so a loop
        /// walking up the hierarchy ends on null.
        /// </summary>
        public static System.Type BaseType(this System.Type type)
        {
            return type.BaseType;
        }
        public static System.Reflection.Assembly Assembly(this System.Type type)
        {
            return type.Assembly;
        }
    }
}
