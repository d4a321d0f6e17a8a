namespace App
{
   using System;

   /// <summary>
   /// Stores a delegate in every static non-public field of a type. The delegate runs a
   /// constructor, resolved by token, on existing value-type storage.
   /// </summary>
   internal class ValueTypeCallBinder
   {
        private static readonly ModuleHandle mainModule;

        static ValueTypeCallBinder()
        {
            if (typeof(MulticastDelegate) != null)
            {
                mainModule = System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].ModuleHandle;
            }
        }

        public static void BindInstanceCallDelegates(int typeToken, int methodToken, int genericTypeToken)
        {
            Type declaringType;
            System.Reflection.ConstructorInfo constructorInfo;
            try
            {
                ModuleHandle moduleHandle = mainModule;
                declaringType = Type.GetTypeFromHandle(moduleHandle.ResolveTypeHandle(typeToken));
                // The sentinel value means no generic type context. Otherwise the value is
                // resolved as a type token that supplies it.
                if (genericTypeToken == 16777215)
                {
                    ModuleHandle moduleHandle2 = mainModule;
                    constructorInfo = (System.Reflection.ConstructorInfo)(System.Reflection.MethodBase.GetMethodFromHandle(moduleHandle2.ResolveMethodHandle(methodToken)));
                }
                else
                {
                    ModuleHandle moduleHandle3 = mainModule;
                    constructorInfo = (System.Reflection.ConstructorInfo)(System.Reflection.MethodBase.GetMethodFromHandle(moduleHandle3.ResolveMethodHandle(methodToken), mainModule.ResolveTypeHandle(genericTypeToken)));
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            foreach (System.Reflection.FieldInfo fieldInfo in declaringType.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetField))
            {
                try
                {
                    var ps = constructorInfo.GetParameters();
                    var pl = ps.Length + 1;
                    var pt = new Type[pl];
                    // The first parameter references the storage to initialize, and the
                    // constructor's own parameters follow. A one-parameter constructor gives pl =
                    // 2.
                    pt[0] = constructorInfo.DeclaringType.MakeByRefType();
                    for (int i = 1; i < pl; ++i)
                    {
                        pt[i] = ps[i - 1].ParameterType;
                    }
                    // A null return type makes the delegate return void, because the constructor
                    // fills the storage in place.
                    var dm = new System.Reflection.Emit.DynamicMethod(String.Empty, null, pt, declaringType, true);
                    var il = dm.GetILGenerator();
                    if (pl > 0)
                    {
                        il.Emit(System.Reflection.Emit.OpCodes.Ldarg_0);
                    }

                    if (pl > 1)
                    {
                        il.Emit(System.Reflection.Emit.OpCodes.Ldarg_1);
                    }

                    if (pl > 2)
                    {
                        il.Emit(System.Reflection.Emit.OpCodes.Ldarg_2);
                    }

                    if (pl > 3)
                    {
                        il.Emit(System.Reflection.Emit.OpCodes.Ldarg_3);
                    }

                    if (pl > 4)
                    {
                        // emit ldargs
                        for (int i = 4; i < pl; ++i)
                        {
                            il.Emit(System.Reflection.Emit.OpCodes.Ldarg_S, (byte)i);
                        }
                    }
                    // Call, unlike Newobj, runs the constructor on the storage passed as argument
                    // 0 without allocating.
                    il.Emit(System.Reflection.Emit.OpCodes.Call, constructorInfo);
                    il.Emit(System.Reflection.Emit.OpCodes.Ret);
                    // declaringType serves as the delegate type and must match this signature.
                    // Otherwise the field is left unchanged.
                    var dlgt = dm.CreateDelegate(declaringType);
                    fieldInfo.SetValue(null, dlgt);
                }
                catch (Exception ex)
                {
                }
            }
        }
    }
}
