/*
 * Resolves images, icon paths, window settings, toolbar layouts and color counts from values read
 * through ReadValue and from the class's imageLayouts, toolBarLayouts and colorLayouts
 * collections. Image lookups take two steps: a first read yields a key, and a read in section
 * "5700" turns that key into a file path. A relative path is joined to baseDirectory, and the file
 * is loaded into a BitmapImage only if it exists. Most methods rethrow failures as a new Exception
 * whose message is a short numeric prefix followed by the inner message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace App
{
    public partial class ColorTable : SettingsBase
    {
        /// <summary>
        /// ParseImageKey splits the enum value's name into section, key and option. Outside section
        /// "5700", the value read there is itself a key into "5700". An image already in "5700"
        /// reads its path directly.
        /// </summary>
        public BitmapImage GetImage(Images image)
        {
            try
            {
                string section = string.Empty;
                string key = string.Empty;
                string option = string.Empty;
                ParseImageKey(image.ToString(), ref section, ref key, ref option);
                string path = string.Empty;
                string subKey;
                if (section != "5700")
                {
                    subKey = ReadValue(section, key, option);
                    path = ReadValue("5700", subKey, "*");
                }
                else
                {
                    path = ReadValue("5700", key, "*");
                }
                // An empty path means nothing is configured, so null is returned without touching
                // the file system.
                if (path == string.Empty)
                {
                    return null;
                }
                if (!Path.IsPathRooted(path))
                {
                    // This is plain string concatenation, so it only forms a valid path when
                    // baseDirectory already ends with a separator.
                    path = baseDirectory + path;
                }
                BitmapImage bitmap;
                // A missing file yields null rather than an exception from loading the bitmap.
                if (File.Exists(path))
                {
                    bitmap = new BitmapImage();
                    // UriSource must be set between BeginInit and EndInit for the bitmap to load
                    // from it.
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri(path);
                    bitmap.EndInit();
                    return bitmap;
                }
                return null;
            }
            catch (Exception ex)
            {
                // Any failure, including from ParseImageKey or ReadValue, is rethrown carrying
                // only the message text, not the original exception.
                throw new Exception("17" + ex.Message);
            }
        }

        /// <summary>
        /// Finds the first image layout that has an item named "icon" whose value equals iconName.
        /// It reads that layout's name under section "32" and resolves the result under "5700" as
        /// in the other overload. If nothing matches, layoutPath stays empty and the "5700" read
        /// still runs with an empty key.
        /// </summary>
        public BitmapImage GetImage(string iconName)
        {
            try
            {
                string layoutPath = string.Empty;
                bool found = false;
                foreach (ColorDefinition layout in imageLayouts)
                {
                    foreach (ColorDefinition item in layout.Items)
                    {
                        if (item.Name == "icon")
                        {
                            if (item.Value == iconName)
                            {
                                layoutPath = ReadValue("32", layout.Name, "*");
                                found = true;
                                break;
                            }
                        }
                    }
                    // The inner break only leaves the item loop; this flag stops the outer loop so
                    // the first match wins.
                    if (found) break;
                }
                string path = ReadValue("5700", layoutPath, "*");
                if (path == string.Empty) return null;
                if (!Path.IsPathRooted(path))
                {
                    path = baseDirectory + path;
                }
                if (File.Exists(path))
                {
                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri(path);
                    bitmap.EndInit();
                    return bitmap;
                }
                return null;

            }
            catch (Exception ex)
            {
                throw new Exception("17" + ex.Message);
            }
        }

        /// <summary>
        /// The comparison is exact and case-sensitive. An unknown name falls back to Images.aac
        /// instead of throwing, and a null name throws when ToString is called on it.
        /// </summary>
        public Images ParseImage(string name)
        {
            Images image = Images.aac;
            foreach (string imageName in Enum.GetNames(typeof(Images)))
            {
                if (imageName == name.ToString())
                {
                    image = (Images)Enum.Parse(typeof(Images), imageName);
                    break;
                }
            }
            return image;
        }

        /// <summary>
        /// "layout"から一致するImageを取得する
        /// </summary>
        /// <param name="layout"></param>
        /// <returns></returns>
        public ColorDefinition FindLayout(ColorDefinition layout)
        {
            // An empty layout value and a value matching no image layout name both throw;
            // otherwise the first layout with that name is returned.
            string fileName = layout.Value;
            if (fileName == string.Empty) throw new Exception("icon fileName Invalid.");  // ファイル名が無効です。
            foreach (ColorDefinition item in imageLayouts)
            {
                if (item.Name == fileName)
                {
                    return item;
                }
            }
            throw new Exception("layout Icon is not Exist.");
        }

        /// <summary>
        /// 取得したIconのFileNameを取得
        /// </summary>
        /// <param name="layout"></param>
        /// <returns></returns>
        public string GetIconFileName(ColorDefinition layout)
        {
            return layout.Value;
        }
        /// <summary>
        /// Icon画像ファイル名をPathに変換する
        /// </summary>
        /// <param name="layout"></param>
        /// <returns></returns>
        public string GetIconPath(ColorDefinition layout)
        {
            string fileName = layout.Value;
            // This reads the same section "32" key as GetIconEntryPath, but with option "*"
            // instead of "5760".
            string path = ReadValue("32", fileName, "*");
            return path;
        }
        /// <summary>
        /// Icon画像ファイル名をPathに変換する
        /// </summary>
        /// <param name="layout"></param>
        /// <returns></returns>
        public string GetIconEntryPath(ColorDefinition layout)
        {
            string fileName = layout.Value;
            string path = ReadValue("32", fileName, "5760");
            return path;
        }

        public string GetWindowSetting(Windows window, WindowSettings setting)
        {
            try
            {
                string value = string.Empty;
                // Both enum names are lowercased with a culture built from resource string 1936,
                // so lookups under section "5000" use lowercase keys.
                value = ReadValue("5000",
                    window.ToString().ToLower(new CultureInfo(ResourceLookup.GetString(1936), true)),
                    setting.ToString().ToLower(new CultureInfo(ResourceLookup.GetString(1936), true)));
                return value;
            }
            catch (Exception ex)
            {
                throw new Exception("41" + ex.Message);
            }
        }

        /// <summary>
        /// tool bar用 layout を返す
        /// </summary>
        /// <param name="toolBarType"></param>
        /// <returns></returns>
        public ColorDefinition GetToolBarLayout(ToolBarTypes toolBarType)
        {
            try
            {
                foreach (ColorDefinition layout in toolBarLayouts)
                {
                    // The first layout whose name equals the lowercased toolbar type is returned;
                    // null means no toolbar layout of that type exists.
                    if (layout.Name == toolBarType.ToString().ToLower(new CultureInfo(ResourceLookup.GetString(1936), true)))
                    {
                        return layout;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                throw new Exception("141" + ex.Message);
            }
        }

        /// <summary>
        /// "layout"から一致する"image"から、その情報取得する
        /// </summary>
        /// <param name="layout"></param>
        /// <returns></returns>
        public ToolBarKind GetToolBarKind(ColorDefinition layout)
        {
            try
            {
                string fileName = layout.Value;
                // The "icon" option under section "32" for the layout's value selects the kind.
                // "5100" gives Ctor, "5300" gives Dtor, and an empty value gives aac.
                string kind = ReadValue("32", fileName, "icon");
                switch (kind)
                {
                    case "5100":
                        return ToolBarKind.Ctor;
                    case "5300":
                        return ToolBarKind.Dtor;
                    case "":
                        return ToolBarKind.aac;
                    default:
                        {
                            // This throw is caught just below and rewrapped, so callers see the
                            // "99" prefix before this message.
                            throw new Exception(ResourceLookup.GetString(15472) + kind + ResourceLookup.GetString(15507));
                        }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("99" + ex.Message);
            }
        }

        /// <summary>
        /// 利用可能Iconリストを返す
        /// </summary>
        /// <returns></returns>
        public ArrayList GetAvailableIcons()
        {
            // Collects the values of every item named "*" across all image layouts. The order
            // follows the layouts, and duplicates are kept.
            ArrayList icons = new ArrayList();
            foreach (ColorDefinition layout in imageLayouts)
            {
                foreach (ColorDefinition item in layout.Items)
                {
                    string name = item.Name;
                    if (name == "*")
                    {
                        icons.Add(item.Value);
                    }
                }
            }
            return icons;
        }

        /// <summary>
        /// Every layout named listName contributes all its items. For example, two matching layouts
        /// with 3 and 2 items give 5, and no match gives 0.
        /// </summary>
        public int CountColors(string listName)
        {
            List<Color> colors = new List<Color>();
            foreach (ColorDefinition layout in colorLayouts)
            {
                if (layout.Name == listName)
                {
                    foreach (ColorDefinition item in layout.Items)
                    {
                        // Each value is parsed as a color, so one unparsable entry makes the whole
                        // count throw rather than being skipped.
                        colors.Add((Color)ColorConverter.ConvertFromString(item.Value));
                    }
                }
            }
            return colors.ToArray().Length; // 空の場合、0
        }
    }
}
