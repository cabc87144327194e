using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Mivotor.Foundation.Core.Reflection.FastReflection
{
    /// <summary>
    /// Fills every static non-public field of a given type with a delegate that calls a target
    /// method, avoiding reflection invoke at call time.
    /// </summary>
    internal class RuntimeMethodHandlerEmitter
    {
        private static readonly ModuleHandle s_ModuleHandle;

        static RuntimeMethodHandlerEmitter()
        {
            // Tokens are resolved against the first module of this assembly only.
            s_ModuleHandle = Assembly.GetExecutingAssembly().GetModules()[0].ModuleHandle;
        }

        public static void CreateDelegates(int typeToken, int methodToken, int declaringTypeToken)
        {
            Type type;
            MethodInfo method;

            try
            {
                type = Type.GetTypeFromHandle(s_ModuleHandle.ResolveTypeHandle(typeToken));
                // 0xffffff means no declaring type is given; otherwise the declaring type handle
                // is passed so methods on generic types can be resolved.
                method = (MethodInfo)(declaringTypeToken == 0xffffff ? MethodBase.GetMethodFromHandle(s_ModuleHandle.ResolveMethodHandle(methodToken)) : MethodBase.GetMethodFromHandle(s_ModuleHandle.ResolveMethodHandle(methodToken), s_ModuleHandle.ResolveTypeHandle(declaringTypeToken)));
            }
            catch (Exception)
            {
                throw;
            }

            // Each field's type is the delegate type to create; a field whose signature does not
            // fit is skipped by the empty catch.
            foreach (FieldInfo delegateType in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetField))
            {
                try
                {
                    Delegate instance;
                    if (method.IsStatic)
                    {
                        // Static methods bind directly without emitting IL.
                        instance = Delegate.CreateDelegate(delegateType.FieldType, method);
                    }
                    else
                    {
                        var origMethodParamers = method.GetParameters();

                        /* Since the first argument is stored separately in the delegate
                         * we have to push the parameters for the emitted method with the 0th parameter as null
                         * and passthrough the remaining parameters
                         * all other parameters will then have to be one higher than the indexes
                         * given by the original methods argument list index
                         */
                        var paramsCount = origMethodParamers.Length + 1;
                        // Example: an instance method taking (int, string) gets three parameter
                        // types, with the target object first.
                        var paramTypes = new Type[paramsCount];
                        //special handling of this-Pointer: it is always an object or a ref to the object
                        if (method.DeclaringType.IsValueType)
                        {
                            // Value types must be passed by reference so the call acts on the
                            // caller's instance, not a copy.
                            paramTypes[0] = method.DeclaringType.MakeByRefType();
                        }
                        else
                        {
                            paramTypes[0] = typeof(object);
                        }
                        for (var i = 1; i < paramsCount; i++)
                        {
                            paramTypes[i] = origMethodParamers[i - 1].ParameterType;
                        }

                        var emittedMethod = new DynamicMethod(string.Empty, method.ReturnType, paramTypes, type, true);
                        var gen = emittedMethod.GetILGenerator();
                        gen.Emit(OpCodes.Ldarg_0);
                        if (paramsCount > 1)
                            gen.Emit(OpCodes.Ldarg_1);
                        if (paramsCount > 2)
                            gen.Emit(OpCodes.Ldarg_2);
                        if (paramsCount > 3)
                            gen.Emit(OpCodes.Ldarg_3);
                        // Arguments from index 4 on have no short opcode; Ldarg_S takes a byte
                        // index, so at most 255 arguments fit.
                        if (paramsCount > 4)
                        {
                            for (var i = 4; i < paramsCount; i++)
                                gen.Emit(OpCodes.Ldarg_S, (byte)i);
                        }

                        // Callvirt dispatches through the virtual table and checks the target for
                        // null; Call binds to this exact method.
                        gen.Emit(delegateType.IsFamilyOrAssembly ? OpCodes.Callvirt : OpCodes.Call, method);
                        gen.Emit(OpCodes.Ret);

                        // Created with the field type as delegate type.
                        instance = emittedMethod.CreateDelegate(delegateType.FieldType);
                    }
                    delegateType.SetValue(null, instance);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
