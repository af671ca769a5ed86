/*
 * Presents a key-value preferences interface whose setters discard their input. Its getters return
 * fixed values: false, 0, 0f or the empty string, or the supplied default where one is given.
 * HasKey is always false, so no stored value is ever reported and nothing set here can be read
 * back. Only ProjectPrefix has real content, taken from UnityPath.ProjectPathBase.
 */
namespace Melvezo
{
    public class EditorLocalPrefsAccess
    {
        static public string ProjectPrefix 
        {       
            get
            {            
                return UnityPath.ProjectPathBase;
            }        
        }

        static public void SetBool(string key, bool value)
        {
        }

        static public void SetInt(string key, int value)
        {
        }

        static public void SetFloat(string key, float value)
        {       
        }

        static public void SetString(string key, string value)
        {
        }

        static public bool GetBool(string key)
        {
            return false;
        }

        static public bool GetBool(string key, bool defValue)            
        {
            return defValue;
        }

        static public int GetInt(string key)
        {
            return 0;
        }

        static public int GetInt(string key, int defValue)            
        {
            return defValue;
        }

        static public float GetFloat(string key)
        {        
            return 0;
        }

        static public float GetFloat(string key, float defValue)            
        {
            return defValue;
        }

        static public string GetString(string key)
        {        
            return string.Empty;
        }

        static public string GetString(string key, string defValue)
        {
            return defValue;
        }

        static public bool HasKey(string key)
        {
            return false;
        }

        static public void DeleteKey(string key)
        {
        }

        /// <summary>
        /// Always false, so on every call a caller checking a job and version sees it as not yet
        /// run; SetJobDone records nothing.
        /// </summary>
        static public bool IsJobExecuted(string jobName, int version)
        {        
            return false;
        }

        static public void SetJobDone(string jobName, int version)
        {
        }
    }
}
