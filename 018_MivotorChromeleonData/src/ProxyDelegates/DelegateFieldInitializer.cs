/*
 * Fills the non-public static delegate fields of a type with delegates bound to one method, where
 * the type, the method and its optional declaring type are all given as metadata tokens of this
 * assembly's first module. Static targets are bound directly, while instance targets go through a
 * generated dynamic method whose first parameter carries the receiver, so each field's delegate
 * type must take that receiver first.
 */
namespace ProxyDelegates
{
    using System;
    using System.Reflection;
    using System.Reflection.Emit;

    internal class DelegateFieldInitializer
    {
        /// <summary>
        /// Module handle of the executing assembly's first module; all three tokens are resolved
        /// against it, so they must belong to that module.
        /// </summary>
        private static readonly ModuleHandle moduleHandle;

        static DelegateFieldInitializer()
        {
            if (typeof(MulticastDelegate) != null)
            {
                moduleHandle = Assembly.GetExecutingAssembly().GetModules()[0].ModuleHandle;
            }
        }

        public DelegateFieldInitializer()
        {
        }

        public static void InitializeDelegateFields(int typeToken, int methodToken, int declaringTypeToken)
        {
            Type type;
            MethodInfo method;
            try
            {
                type = Type.GetTypeFromHandle(moduleHandle.ResolveTypeHandle(typeToken));

                object resolvedMethod;
                // A declaring type token of 0xffffff resolves the method alone; any other value
                // passes the declaring type too, which generic declaring types need in order to
                // get the right instantiation.
                if (declaringTypeToken == 0xffffff)
                {
                    resolvedMethod = MethodBase.GetMethodFromHandle(moduleHandle.ResolveMethodHandle(methodToken));
                }
                else
                {
                    resolvedMethod = MethodBase.GetMethodFromHandle(moduleHandle.ResolveMethodHandle(methodToken), moduleHandle.ResolveTypeHandle(declaringTypeToken));
                }

                method = (MethodInfo) resolvedMethod;
            }
            catch (Exception)
            {
                throw;
            }

            foreach (var field in type.GetFields(BindingFlags.NonPublic | BindingFlags.GetField | BindingFlags.Static))
            {
                try
                {
                    Delegate fieldDelegate;
                    // A static method needs no receiver, so the field's delegate binds straight to
                    // it.
                    if (method.IsStatic)
                    {
                        fieldDelegate = Delegate.CreateDelegate(field.FieldType, method);
                    }
                    else
                    {
                        int index;
                        var parameters = method.GetParameters();
                        var length = parameters.Length + 1;
                        var parameterTypes = new Type[length];
                        // Receiver slot: value types need a by-ref instance and reference types
                        // take it as object, so a class method int M(string) gives parameters
                        // (object, string).
                        if (method.DeclaringType.IsValueType)
                        {
                            parameterTypes[0] = method.DeclaringType.MakeByRefType();
                        }
                        else
                        {
                            parameterTypes[0] = typeof(object);
                        }

                        for (index = 1; index < length; index++)
                        {
                            parameterTypes[index] = parameters[index - 1].ParameterType;
                        }

                        // Owning the stub by type with skipVisibility set lets it call non-public
                        // methods.
                        var dynamicMethod = new DynamicMethod(string.Empty, method.ReturnType, parameterTypes, type, true);
                        var iLGenerator = dynamicMethod.GetILGenerator();
                        // Arguments are pushed in order: 0 to 3 use short opcodes and later ones
                        // use Ldarg_S, so length 5 emits Ldarg_0 to Ldarg_3 and then Ldarg_S 4.
                        iLGenerator.Emit(OpCodes.Ldarg_0);
                        if (length > 1)
                        {
                            iLGenerator.Emit(OpCodes.Ldarg_1);
                        }

                        if (length > 2)
                        {
                            iLGenerator.Emit(OpCodes.Ldarg_2);
                        }

                        if (length > 3)
                        {
                            iLGenerator.Emit(OpCodes.Ldarg_3);
                        }

                        if (length > 4)
                        {
                            for (index = 4; index < length; index++)
                            {
                                iLGenerator.Emit(OpCodes.Ldarg_S, (byte) index);
                            }
                        }

                        // Callvirt is emitted when the field is protected internal, and Call
                        // otherwise.
                        iLGenerator.Emit(field.IsFamilyOrAssembly ? OpCodes.Callvirt : OpCodes.Call, method);
                        iLGenerator.Emit(OpCodes.Ret);
                        fieldDelegate = dynamicMethod.CreateDelegate(field.FieldType);
                    }

                    // The target is null because the field is static; a field whose delegate
                    // cannot be built throws inside the try and is left unchanged.
                    field.SetValue(null, fieldDelegate);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
