using System.Collections.Generic;

namespace Mboot
{
    using App.Bootloader;

    [System.Serializable]
    public class ScriptCommandFrame
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса ScriptCommandFrame.
        /// </summary>
        /// <param name="name">Название фрейма.</param>
        /// <param name="value">Значение фрейма.</param>
        public ScriptCommandFrame(string name, ushort value)
        {
            m_name = name;
            m_value = value;
        }

        /// <summary>
        /// Преобразует фрейм скрипта в фрейм устройства.
        /// </summary>
        /// <returns>Фрейм устройства.</returns>
        public SerializedFrame Build()
        {
            /// если нет параметров вернуть фрейм 
            if (StaticHolder63.Proxy(StaticHolder79.Handler(this)) == 0) return new SerializedFrame(StaticHolder09.Handler(this), default(byte[]), ConstantSource.GetInt32(1604) != 0);

            /// длина массива байт фрейма устройства 
            ushort len = (ushort)ConstantSource.GetInt32(1608);
            /// длина определяется по последнему параметру
            if (StaticHolder04.Proxy(Sentinel15.Proxy(StaticHolder79.Handler(this), StaticHolder63.Proxy(StaticHolder79.Handler(this)) - ConstantSource.GetInt32(1612))) != 0)
            {
                /// длина массива байт фрейма устройства 
                len = (ushort)(StaticHolder68.Handler(StaticHolder13.Handler(StaticHolder95.Proxy(Sentinel15.Proxy(StaticHolder79.Handler(this), StaticHolder63.Proxy(StaticHolder79.Handler(this)) - ConstantSource.GetInt32(1616)))))
                    + StaticHolder04.Proxy(Sentinel15.Proxy(StaticHolder79.Handler(this), StaticHolder63.Proxy(StaticHolder79.Handler(this)) - ConstantSource.GetInt32(1620))));
            }
            else
            {
                /// длина массива байт фрейма устройства 
                len = (ushort)(StaticHolder68.Handler(StaticHolder13.Handler(StaticHolder95.Proxy(Sentinel15.Proxy(StaticHolder79.Handler(this), StaticHolder63.Proxy(StaticHolder79.Handler(this)) - ConstantSource.GetInt32(1624)))))
                    + Sentinel15.Proxy(StaticHolder79.Handler(this), StaticHolder63.Proxy(StaticHolder79.Handler(this)) - ConstantSource.GetInt32(1628)).ToByteArray().Length);
            }
            
            /// массив байт фрейма устройства
            byte[] result = new byte[len];

            /// начальный индекс массива байт фрейма устройства 
            ushort start = (ushort)ConstantSource.GetInt32(1632);
            foreach (CommandParameter value in m_parameters)
            {
                /// запомнить начальный индекс параметра
                start = StaticHolder13.Handler(StaticHolder95.Proxy(value));
                /// если тип параметра bool
                if ((int)Sentinel20.Proxy(value) == ConstantSource.GetInt32(1636))
                {
                    /// номер бита параметра
                    byte mask = (byte)(StaticHolder95.Proxy(value) * ConstantSource.GetValue(1640) % ConstantSource.GetValue(1648));
                    /// устанавливается заданный бит параметра
                    mask = (byte)(ConstantSource.GetInt32(1656) << (mask & ConstantSource.GetInt32(1660)));
                    /// если значение ложно
                    if (StaticHolder91.Handler(value.GetRawValue()) == 0)
                        /// логическое И и равенства
                        result[start] &= (byte)~mask;
                    /// иначе
                    else
                        /// логическое ИЛИ и равенства
                        result[start] |= mask;
                }
                /// если тип параметра varchar или расширенный byte
                else if ((int)Sentinel20.Proxy(value) == ConstantSource.GetInt32(1664) || (int)Sentinel20.Proxy(value) == 0)
                {
                    /// получить массив байт параметра 
                    byte[] bytes = value.ToByteArray();
                    /// по длине массива байт
                    for (int i = ConstantSource.GetInt32(1668); i < bytes.Length; i += ConstantSource.GetInt32(1676))
                    {
                        /// начиная с результата скопировать байты параметра
                        result[start] = bytes[i];
                        start = (ushort)(start + ConstantSource.GetInt32(1672));
                    }

                    /// если начальный индекс < длины массива байт
                    if (start < result.Length)
                    {
                        /// в конец записать завершающий символ 
                        result[start] = (byte)ConstantSource.GetInt32(1684);
                        start = (ushort)(start + ConstantSource.GetInt32(1680));
                    }
                }
                /// иначе
                else
                {
                    /// получить массив байт параметра 
                    byte[] bytes = value.ToByteArray();
                    /// с последнего байта массива к началу
                    for (int i = bytes.Length - ConstantSource.GetInt32(1688); i >= ConstantSource.GetInt32(1700); i -= ConstantSource.GetInt32(1696))
                    {
                        /// начиная с результата скопировать байты параметра
                        result[start] = bytes[i];
                        start = (ushort)(start + ConstantSource.GetInt32(1692));
                    }
                }

                /// если последний параметр
                if (value == Sentinel15.Proxy(StaticHolder79.Handler(this), StaticHolder63.Proxy(StaticHolder79.Handler(this)) - ConstantSource.GetInt32(1704)))
                {
                    /// новый массив байт длиной начального индекса
                    byte[] relmetr = new byte[start];
                    /// копировать входной массив байт в новый
                    StaticHolder87.Handler(result, relmetr, start);
                    result = relmetr;
                }
            }
            /// перекинуть фрейм
            return new SerializedFrame(StaticHolder09.Handler(this), result, ConstantSource.GetInt32(1708) != 0);
        }

        /// <summary>
        /// Преобразует фрейм скрипта в массив байтов.
        /// </summary>
        /// <returns>Массив байтов.</returns>
        public byte[] GetBytes()
        {
            return Build().GetBytes();
        }

        /// <summary>
        /// Добавляет параметр к фрейму скрипта.
        /// </summary>
        /// <param name="parameter">Параметр фрейма.</param>
        public void AddParameter(CommandParameter parameter)
        {
            Sentinel23.Proxy(m_parameters, parameter);
        }

        /// <summary>
        /// Возвращает строковое значение параметра кадра.
        /// </summary>
        /// <param name="name">Имя параметра.</param>
        /// <returns>Строковое значение параметра.</returns>
        public string GetStringValue(string name)
        {
            foreach (CommandParameter parameter in StaticHolder79.Handler(this))
                if (Sentinel33.Proxy(StaticHolder20.Proxy(parameter), name)) return Sentinel43.Handler(StaticHolder69.Proxy(parameter));

            throw StaticHolder12.Handler(ResourceLookup.GetString(3771));
        }

        /// <summary>
        /// Возвращает байтовое значение параметра кадра.
        /// </summary>
        /// <param name="name">Имя параметра.</param>
        /// <returns>Байтовое значение параметра.</returns>
        public byte[] GetByteArrayValue(string name)
        {
            foreach (CommandParameter parameter in StaticHolder79.Handler(this))
                if (Sentinel33.Proxy(StaticHolder20.Proxy(parameter), name))
                {
                    if (StaticHolder69.Proxy(parameter) is byte[])
                        return (byte[])StaticHolder69.Proxy(parameter);

                    throw StaticHolder12.Handler(ResourceLookup.GetString(3812));
                }

            throw StaticHolder12.Handler(ResourceLookup.GetString(3771));
        }

        /// <summary>
        /// Устанавливает значение параметра кадра.
        /// </summary>
        /// <param name="name">Имя параметра.</param>
        /// <param name="value">Значение параметра.</param>
        public void SetParameter(string name, byte[] value)
        {
            foreach (CommandParameter parameter in StaticHolder79.Handler(this))
                if (Sentinel33.Proxy(StaticHolder20.Proxy(parameter), name))
                {
                    StaticHolder49.Proxy(parameter, value);
                    return;
                }

            throw StaticHolder12.Handler(ResourceLookup.GetString(3771));
        }

        /// <summary>
        /// Устанавливает значение параметра кадра.
        /// </summary>
        /// <param name="name">Имя параметра.</param>
        /// <param name="value">Значение параметра.</param>
        public void SetParameter(string name, string value)
        {
            foreach (CommandParameter parameter in StaticHolder79.Handler(this))
                if (Sentinel33.Proxy(StaticHolder20.Proxy(parameter), name))
                {
                    string error = string.Empty;
                    object converted = null;
                    /// если параметр не корректен
                    if (!m_converter.TryConvert((int)Sentinel20.Proxy(parameter), value, ref converted, out error))
                         throw StaticHolder12.Handler(StaticHolder01.Handler(ResourceLookup.GetString(3895), error));

                    StaticHolder49.Proxy(parameter, value);
                    return;
                }

            throw StaticHolder12.Handler(ResourceLookup.GetString(3771));
        }

        /// <summary>
        /// Возвращает список параметров скрипт-фрейма.
        /// </summary>
        public List<CommandParameter> Parameters
        {
            get { return m_parameters; }
        }

        /// <summary>
        /// Возвращает команду фрейма.
        /// </summary>
        public ushort Value
        {
            get { return m_value; }
        }

        /// <summary>
        /// Возвращает имя фрейма.
        /// </summary>
        public string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// Значение фрейма.
        /// </summary>
        private ushort m_value;

        /// <summary>
        /// Коллекция параметров фрейма.
        /// </summary>
        private List<CommandParameter> m_parameters = new List<CommandParameter>();

        /// <summary>
        /// Конвертор типов.
        /// </summary>
        private CommUtils.IECTypeConverter m_converter = new CommUtils.IECTypeConverter();

        /// <summary>
        /// Имя скрипт-фрейма.
        /// </summary>
        private string m_name = string.Empty;
    }
}
