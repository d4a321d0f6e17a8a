namespace App.Bootloader
{
    /// <summary>
    /// Предоставляет класс-инициализатор.
    /// </summary>
    internal class InstanceMethodBinder
    {
        /// <summary>
        /// Инициализирует методы делегаты.
        /// </summary>
        /// <param name="typeToken">Токен типа делегата.</param>
        /// <param name="ctorToken">Токен конструктора.</param>
        /// <param name="declaringTypeToken">Токен объявляющего типа; 16777215, если он не задан.</param>
        public static void BindMethodDelegates(int typeToken, int ctorToken, int declaringTypeToken)
        {
            try
            {
                /// тип = резолвить тип в модуле по токену
                System.Type type = System.Type.GetTypeFromHandle(s_module.ResolveTypeHandle(typeToken));

                /// .ctor = резолвить .ctor в модуле по токену
                /// если токен типа == 16777215, то объявляющий тип не указывается
                System.Reflection.ConstructorInfo ctor =
                    (System.Reflection.ConstructorInfo)
                        ((declaringTypeToken == 16777215) ?
                            System.Reflection.MethodBase.GetMethodFromHandle(s_module.ResolveMethodHandle(ctorToken)) :
                            System.Reflection.MethodBase.GetMethodFromHandle(s_module.ResolveMethodHandle(ctorToken), (s_module).ResolveTypeHandle(declaringTypeToken)));

                /// для всех статических закрытых полей
                foreach (System.Reflection.FieldInfo field in type.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetField))
                    try
                    {
                        /// типы параметров конструктора
                        System.Reflection.ParameterInfo[] pinfos = ctor.GetParameters();
                        int plen = pinfos.Length + 1;
                        System.Type[] types = new System.Type[plen];

                        /// тип определяющий this по ссылке 
                        types[0] = ctor.DeclaringType.MakeByRefType();

                        /// типы всех остальных аргументов
                        for (int i = 1; i < plen; ++i) types[i] = pinfos[i - 1 ].ParameterType;

                        /// создать обобщенный динамический метод
                        System.Reflection.Emit.DynamicMethod call = new System.Reflection.Emit.DynamicMethod(string.Empty, default(System.Type), types, type, true);
                        System.Reflection.Emit.ILGenerator il = call.GetILGenerator();

                        /// опкод загрузки первого аргумента если он есть
                        if (plen > 0) il.Emit(System.Reflection.Emit.OpCodes.Ldarg_0);

                        /// опкод загрузки второго аргумента если он есть
                        if (plen > 1) il.Emit(System.Reflection.Emit.OpCodes.Ldarg_1);

                        /// опкод загрузки третьего аргумента если он есть
                        if (plen > 2) il.Emit(System.Reflection.Emit.OpCodes.Ldarg_2);

                        /// опкод загрузки четвертого аргумента если он есть
                        if (plen > 3) il.Emit(System.Reflection.Emit.OpCodes.Ldarg_3);

                        /// опкод загрузки остальных аргументов если они есть
                        if (plen > 4) for (int i = 4; i < plen; ++i) il.Emit(System.Reflection.Emit.OpCodes.Ldarg_S, i);

                        /// опкод вызова метода
                        il.Emit(System.Reflection.Emit.OpCodes.Call, ctor);
                        
                        /// опкод выхода
                        il.Emit(System.Reflection.Emit.OpCodes.Ret);

                        /// установить значение поля
                        field.SetValue(default(object), call.CreateDelegate(type));
                    }
                    catch
                    {
                    }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Модуль исполняемой сборки.
        /// </summary>
        private static readonly System.ModuleHandle s_module = (typeof(System.MulticastDelegate) == default(System.Type)) ? default(System.ModuleHandle) : System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].ModuleHandle;
    }
}
