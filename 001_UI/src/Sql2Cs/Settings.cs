/*
 * Holds connection and export options for the Sql2Cs tool as an asset, loaded once from Resources
 * under "Sql2CsSettings", or a default instance when that asset is absent.
 */
using UnityEngine;
namespace Sql2Cs
{
    public class Settings : ScriptableObject
    {
        public string[] SkipTables;


        public string Server = "localhost";
        public int Port = 3306;
        public string Database = "DB_NAME";
        public string User = string.Empty;
        public string Password = string.Empty;
        public bool Pooling = true;
        public string AdditionOptions = string.Empty;
        public string ExportDir = "Assets/Scripts/Db/Export";
        public string InterfaceName = "Data";
        public string Namespace = "StaticData";
        public string DbVariantClassName = "Sql2Cs.Variant";

        static Settings s_settings = null;
        public static Settings Instance
        {
            get
            {
                if (s_settings == null)
                {
                    // The result is cached in s_settings; a freshly created instance is not saved
                    // as an asset and holds only the field defaults.
                    s_settings = Resources.Load("Sql2CsSettings") as Settings;
                    if (s_settings == null)
                    {
                        s_settings = ScriptableObject.CreateInstance<Settings>();
                    }
                }

                return s_settings;
            }
        }
    }
}
