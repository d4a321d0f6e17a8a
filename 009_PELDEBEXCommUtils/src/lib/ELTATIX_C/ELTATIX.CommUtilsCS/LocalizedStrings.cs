/*
 * Caches localized text in memory in four separate lists: defaults, labels and messages are looked
 * up by key, and categorized text is looked up by category and name. Callers fill the lists
 * through the Add methods, read them through the Get methods, and can empty all of them with
 * Clear. Each lookup scans its list from the start, so the lists need no sorting. A missing entry
 * yields an empty string rather than an exception.
 */
using CommInterfaces;
using System;
using System.Collections.Generic;

namespace App
{
    public class LocalizedStrings
    {
        /// <summary>
        /// Each list is searched only by its own Get method, so the same key may appear in several
        /// lists with different text.
        /// </summary>
        private List<LocalizedEntry> m_lstDefaults = new List<LocalizedEntry>();
        private List<LocalizedEntry> m_lstMessages = new List<LocalizedEntry>();
        private List<LocalizedEntry> m_lstLabels = new List<LocalizedEntry>();
        private List<LocalizedEntry> m_lstCategorized = new List<LocalizedEntry>();

        public LocalizedStrings()
        {
        }

        /// <summary>
        /// 将默认文本缓存到内存
        /// </summary>
        public void AddDefault(string strKey, string strText)
        {
            try
            {
                LocalizedEntry mEntry = new LocalizedEntry(strKey, strText);

                // There is no duplicate check: adding the same key twice keeps both entries, and
                // lookups return the first one added, e.g. AddDefault("A","x") then
                // AddDefault("A","y") leaves GetDefault("A") returning "x".
                m_lstDefaults.Add(mEntry);
            }
            catch (Exception mEx)
            {
                // Any failure is rethrown as a plain Exception carrying only the message text, so
                // the original exception type and stack trace are not passed on.
                throw new Exception("缓存数据发生错误: " + mEx.Message);
            }
        }

        /// <summary>
        /// 将标签文本缓存到内存
        /// </summary>
        public void AddLabel(string strKey, string strText)
        {
            try
            {
                LocalizedEntry mEntry = new LocalizedEntry(strKey, strText);

                m_lstLabels.Add(mEntry);
            }
            catch (Exception mEx)
            {
                throw new Exception("缓存数据发生错误: " + mEx.Message);
            }
        }

        /// <summary>
        /// 将消息文本缓存到内存
        /// </summary>
        public void AddMessage(string strKey, string strText)
        {
            try
            {
                LocalizedEntry mEntry = new LocalizedEntry(strKey, strText);

                m_lstMessages.Add(mEntry);
            }
            catch (Exception mEx)
            {
                throw new Exception("缓存数据发生错误: " + mEx.Message);
            }
        }

        /// <summary>
        /// 将分类文本缓存到内存
        /// </summary>
        public void AddCategorized(string strCategory, string strName, string strText)
        {
            try
            {
                LocalizedEntry mEntry = new LocalizedEntry(strCategory, strName, strText);
                // Entries are stored without checking that the category and name pair is unique;
                // the first match found by GetCategorized wins.
                m_lstCategorized.Add(mEntry);
            }
            catch (Exception mEx)
            {
                throw new Exception("缓存数据发生错误: " + mEx.Message);
            }
        }

        /// <summary>
        /// 从内存缓存中获取默认文本
        /// </summary>
        public string GetDefault(string strKey)
        {
            LocalizedEntry mEntry;
            string strReturnName;
            try
            {
                foreach (LocalizedEntry mEntry_Tmp in m_lstDefaults)
                {
                    // Keys are compared with string ==, which is ordinal and case-sensitive, so
                    // "Title" and "title" are different keys.
                    if (mEntry_Tmp.Key == strKey)
                    {
                        mEntry = mEntry_Tmp;
                        return mEntry.Text;
                    }
                }
                // An unknown key returns an empty string, which callers cannot tell apart from an
                // entry whose text is empty.
                strReturnName = "";
                return strReturnName;
            }
            catch (Exception mEx)
            {
                throw new Exception("获取Key: " + strKey + "名称发生错误: " + mEx.Message);
            }
        }

        /// <summary>
        /// 从内存缓存中获取标签文本
        /// </summary>
        public string GetLabel(string strKey)
        {
            LocalizedEntry mEntry;
            string strReturnName;
            try
            {
                // This uses the same first-match scan as GetDefault, over the label list, so
                // lookup cost grows with the number of labels.
                foreach (LocalizedEntry mEntry_Tmp in m_lstLabels)
                {
                    if (mEntry_Tmp.Key == strKey)
                    {

                        mEntry = mEntry_Tmp;
                        return mEntry.Text;

                    }
                }
                strReturnName = "";
                return strReturnName;
            }
            catch (Exception mEx)
            {
                throw new Exception("获取Key: " + strKey + "名称发生错误: " + mEx.Message);
            }
        }

        /// <summary>
        /// 从内存缓存中获取消息文本
        /// </summary>
        public string GetMessage(string strKey)
        {
            LocalizedEntry mEntry;
            string strReturnName;
            try
            {
                // Message lookup follows the same rule: the first matching key wins, and a miss
                // returns an empty string.
                foreach (LocalizedEntry mEntry_Tmp in m_lstMessages)
                {
                    if (mEntry_Tmp.Key == strKey)
                    {

                        mEntry = mEntry_Tmp;
                        return mEntry.Text;

                    }
                }
                strReturnName = "";
                return strReturnName;
            }
            catch (Exception mEx)
            {
                throw new Exception("获取消息Key: " + strKey + "名称发生错误: " + mEx.Message);
            }
        }

        /// <summary>
        /// 从内存缓存中获取分类文本
        /// </summary>
        public string GetCategorized(string strCategory, string strName)
        {
            LocalizedEntry mEntry;
            string strReturnName;
            try
            {
                foreach (LocalizedEntry mEntry_Tmp in m_lstCategorized)
                {
                    // Both parts must match exactly; an entry with the right category but a
                    // different name is skipped.
                    if (mEntry_Tmp.Category == strCategory &&
                        mEntry_Tmp.Name == strName)
                    {

                        mEntry = mEntry_Tmp;
                        return mEntry.Text;

                    }
                }
                strReturnName = "";
                return strReturnName;
            }
            catch (Exception mEx)
            {
                // The rethrown message includes both lookup arguments, so the failing pair can be
                // identified.
                string[] strEx = { "获取Code: ", strCategory, ", Sex: ", strName, "名称发生错误: ", mEx.Message };
                throw new Exception(string.Concat(strEx));
            }
        }

        public void Clear()
        {
            try
            {
                // All four lists are emptied, so every later Get returns an empty string until
                // entries are added again.
                m_lstDefaults.Clear();
                m_lstLabels.Clear();
                m_lstMessages.Clear();
                m_lstCategorized.Clear();
            }
            catch (Exception mEx)
            {
                throw new Exception("清空码表缓存发生错误: " + mEx.Message);
            }
        }

    }
}
