/*
 * Fills the static delegate fields of a type with dynamically emitted methods that call one
 * constructor. CreateDelegates resolves the holder type and the constructor from metadata tokens
 * of the executing assembly's first module. For each static non-public field of the holder, it
 * emits IL that loads the arguments in order, runs newobj and returns the instance, then stores a
 * delegate of the field's type in that field.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Mivotor.Foundation.Core.Reflection.FastReflection
{
    internal class RuntimeConstructorInvokerEmitter
    {
        private static readonly ModuleHandle s_ModuleHandle;

        static RuntimeConstructorInvokerEmitter()
        {
            s_ModuleHandle = Assembly.GetExecutingAssembly().GetModules()[0].ModuleHandle;
        }

        public static void CreateDelegates(int typeToken, int constructorToken, int declaringTypeToken)
        {
            Type type;
            ConstructorInfo constructor;

            try
            {
                type = Type.GetTypeFromHandle(s_ModuleHandle.ResolveTypeHandle(typeToken));
                // When declaringTypeToken is 0xffffff, the constructor is resolved from its token
                // alone. Any other value also passes the declaring type handle as context.
                constructor = (ConstructorInfo)(declaringTypeToken == 0xffffff ? MethodBase.GetMethodFromHandle(s_ModuleHandle.ResolveMethodHandle(constructorToken)) : MethodBase.GetMethodFromHandle(s_ModuleHandle.ResolveMethodHandle(constructorToken), s_ModuleHandle.ResolveTypeHandle(declaringTypeToken)));
            }
            catch (Exception)
            {
                throw;
            }


            foreach (var delegateType in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetField))
            {
                try
                {
                    var parameters = constructor.GetParameters();
                    var paramsCount = parameters.Length;
                    var paramTypes = new Type[paramsCount];
                    for (var i = 0; i < paramsCount; i++)
                    {
                        paramTypes[i] = parameters[i].ParameterType;
                    }
                    // The method returns the constructor's declaring type and takes exactly its
                    // parameter types. It is owned by the holder type and skips visibility checks,
                    // so non-public constructors can be called.
                    var emittedMethod = new DynamicMethod(string.Empty, constructor.DeclaringType, paramTypes, type, true);
                    var gen = emittedMethod.GetILGenerator();
                    // Uses ldarg.0 through ldarg.3, then ldarg.s from index 4. For example, 6
                    // parameters emit ldarg.0 to ldarg.3, ldarg.s 4, ldarg.s 5, then newobj.
                    if (paramsCount > 0)
                        gen.Emit(OpCodes.Ldarg_0);
                    if (paramsCount > 1)
                        gen.Emit(OpCodes.Ldarg_1);
                    if (paramsCount > 2)
                        gen.Emit(OpCodes.Ldarg_2);
                    if (paramsCount > 3)
                        gen.Emit(OpCodes.Ldarg_3);
                    if (paramsCount > 4)
                    {
                        for (var i = 4; i < paramsCount; i++)
                            gen.Emit(OpCodes.Ldarg_S, (byte)i);
                    }
                    gen.Emit(OpCodes.Newobj, constructor);
                    gen.Emit(OpCodes.Ret);
                    // The delegate is created with the field's own type, which must match the
                    // emitted signature. The static field is then set with a null target.
                    var instance = emittedMethod.CreateDelegate(delegateType.FieldType);
                    delegateType.SetValue(null, instance);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
