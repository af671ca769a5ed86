/*
 * Holds localized text in memory as one key-to-text table per Language, plus a per-key table of
 * meta values by LocalizeMataType. The constructor runs Clear, which gives every Language its own
 * empty table so later calls can index db directly. LoadDBToAssetPath decrypts a Resources text
 * asset and passes it to LoadDB. LoadDB maps header columns to languages or meta types and stores
 * each row's decoded cells under the row's decoded key. LoadJson fills the same tables from
 * properties of LocalizationJson. Key listing and sorting read the English table and the SortOrder
 * meta value.
 */
#pragma warning disable 0219
#pragma warning disable 0168

using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using String = Melvezo.StringExtMethod;
using Dict = Melvezo.EnumDictionary<ZenviRen.Localization.Language, System.Collections.Generic.Dictionary<string, string>>;
using MetaDict = Melvezo.EnumDictionary<ZenviRen.Localization.LocalizeMataType, string>;
using UnityEngine;

namespace ZenviRen.Localization
{
    public class LocalizationData
    {
        readonly string NEW_LINE = "\r\n";
        /// <summary>
        /// LoadDB splits both the header line and every row on each occurrence of this character.
        /// </summary>
        readonly string SEPERATOR = ",";

        Dict db;
        Dictionary<string, MetaDict> metaDB;
        /// <summary>
        /// Read only by EncodeText; when true, quotes are doubled and text holding a comma or quote
        /// is wrapped in quotes.
        /// </summary>
        bool isTsv = false;

        public LocalizationData(bool isTsv)
        {
            this.isTsv = isTsv;
            // Clear must run before any Set or Get call, since those index db[language] without a
            // null check.
            Clear();
        }
        
        /// <summary>
        /// Replaces both tables with new objects instead of emptying them, so a dictionary already
        /// handed out by GetDictionary keeps its old contents.
        /// </summary>
        public void Clear()
        {
            db = MakeDB();
            metaDB = MakeMetaDB();
        }

        #region DB
        Dict MakeDB()
        {
            var tables = new Dict();

            // Every defined Language gets an empty table here, which is what lets GetFromDB,
            // SetToDB and Contains index db without checking.
            foreach (Language language in Enum.GetValues(typeof(Language)) )
                tables[language] = new Dictionary<string, string>();

            return tables;
        }

        public void SetToDB(Language language, string key, string text)
        {
            // A null or empty key and null text are dropped silently; empty text is stored, and an
            // existing entry for the key is overwritten.
            if(String.IsNullOrEmpty( key ))
                return;
            if( text == null )
                return;

            db[language][key] = text;
        }
        
        public string GetFromDB(Language language, string key)
        {
            if(String.IsNullOrEmpty( key ))
                return null;

            string text;
            // TryGetValue leaves text null on a miss, so a missing entry and an empty key both
            // give null.
            db[language].TryGetValue( key, out text );

            return text;
        }

        public bool Contains(string key)
        {
            // True as soon as any language's table holds the key; an empty key is false for every
            // language.
            foreach( Language lang in Enum.GetValues(typeof(Language)) )
            {
                if( Contains(key, lang) == true )
                    return true;
            }
            return false;
        }

        public bool Contains(string key, Language lang)
        {
            if( String.IsNullOrEmpty( key ) )
                return false;

            return db[lang].ContainsKey(key);
        }
        
        public bool RemoveFromDB(Language language, string key)
        {
            if( String.IsNullOrEmpty( key ) )
                return false;

            return db[language].Remove( key );
        }

        public bool RemoveKey(string key)
        {
            // When no language holds the key this returns false and leaves metaDB untouched, even
            // if a meta entry exists for that key.
            if(false == Contains(key))
                return false;

            foreach( Language lang in Enum.GetValues(typeof(Language)) )
                RemoveFromDB(lang, key);
            RemoveFromMetaDB(key);

            return true;
        }

        /// <summary>
        /// Language - 영어 DB의 Keys를 리턴한다.
        /// </summary>
        public List<string> GetDBKeys(bool isSort = false)
        {
            // Keys present only in other languages are not listed, because only the English table
            // is read.
            if(isSort)
                return SortDBKeys( db[Language.English].Keys.ToList() );
            else
                return db[Language.English].Keys.ToList();
        }

        private List<string> SortDBKeys(List<string> keys)
        {
            var sortKeys = new List<string>( keys );
            // Sorts a copy, so the caller's list keeps its order. Keys order by SortOrder
            // ascending, then by culture-sensitive string comparison. E.g. a (no meta, so 0), c
            // (1), b (1) sorts to a, b, c.
            sortKeys.Sort(
                (leftKey, rightKey)
                =>
                {
                    var lefSort = GetSortOrder(leftKey);
                    var rightSort = GetSortOrder(rightKey);

                    if(lefSort.CompareTo(rightSort) == 0)
                    {
                        if(leftKey == null && rightKey == null)
                            return 0;
                        if(leftKey == null)
                            return 1;

                        return leftKey.CompareTo(rightKey);
                    }

                    return lefSort.CompareTo(rightSort);
                }
            );

            return sortKeys;
        }

        private int GetSortOrder(string key)
        {
            int sortOrder;
            var sortOrderStr = GetFromMetaDB(key, LocalizeMataType.SortOrder);

            // An absent value counts as 0, and so does a value that fails to parse, because
            // TryParse sets its out argument to 0 on failure. E.g. 12 gives 12, while x gives 0.
            if(sortOrderStr == null)
                sortOrder = 0;
            else
                int.TryParse(sortOrderStr, out sortOrder);

            return sortOrder;
        }



        /// <summary>
        /// 언어별 Dictionaay를 리턴한다.
        /// </summary>
        public Dictionary<string, string> GetDictionary(Language lang)
        {
            // Returns the stored table itself, so edits made through it show up in GetFromDB and
            // Contains until the next Clear.
            return db[lang];
        }
        #endregion

        #region Meta DB
        Dictionary<string, MetaDict> MakeMetaDB()
        {
            return new Dictionary<string, MetaDict>();
        }

        public void SetToMetaDB(string key, LocalizeMataType metaType, string text)
        {
            if(String.IsNullOrEmpty( key ))
                return;
            if( text == null )
                return;

            // A key's meta table is created on first use; empty keys and null text are skipped as
            // in SetToDB.
            if(metaDB.ContainsKey(key) == false)
                metaDB.Add(key, new MetaDict());

            metaDB[key][metaType] = text;
        }
        
        public string GetFromMetaDB(string key, LocalizeMataType metaType)
        {
            if(String.IsNullOrEmpty( key ))
                return null;

            string text = null;

            // Null when the key has no meta table or its table lacks this meta type.
            if(metaDB.ContainsKey(key))
                metaDB[key].TryGetValue( metaType, out text );

            return text;
        }
        
        public bool ExistsKeyInMetaDB(string key, LocalizeMataType metaType)
        {
            if(String.IsNullOrEmpty( key ))
                return false;

            if(metaDB.ContainsKey(key) == false)
                return false;

            return metaDB[key].ContainsKey( metaType );
        }

        /// <summary>
        /// 특정 Key가 존재하는지 확인
        /// </summary>
        public bool ExistsKeyInMetaDB(string key)
        {
            // Unlike the overload above, a stored empty string does not count here; only a
            // non-empty value for some meta type returns true.
            foreach( LocalizeMataType lang in Enum.GetValues(typeof(LocalizeMataType)) )
            {
                if( false == String.IsNullOrEmpty( GetFromMetaDB(key, lang) ) )
                    return true;
            }
            return false;
        }
    

        public bool RemoveFromMetaDB(string key)
        {
            if( String.IsNullOrEmpty( key ) )
                return false;

            // Drops every meta type for the key at once.
            return metaDB.Remove( key );
        }
        #endregion

        #region Load CSV
        public void LoadDBToAssetPath(string assetPath)
        {
            // On a failed load an error is logged and the current data is left as it was.
            var textAsset = Resources.Load<TextAsset>( assetPath );

            if(textAsset == null)
            {
                Debug.LogError( assetPath + " 리소스를 로드하는데 실패했습니다." );
                return;
            }

            string text = textAsset.text;
            // The asset text is decrypted before parsing, and LoadDB expects the decrypted text.
            string decryptedText = IxmeZa.AES.Decrypt128(text, IxmeZa.AES.KEY);

            // The text string is kept after unloading, so parsing can use it once the asset is
            // released.
            Resources.UnloadAsset( textAsset );

            LoadDB( decryptedText );
        }

        /// <summary>
        /// 텍스트를 파싱하여서 LocalizationData에 저장하는 함수
        /// </summary>
        public void LoadDB(string contents)
        {
            // Splitting on each of the carriage return and line feed characters, with empty
            // entries removed, drops blank lines. The first non-empty line becomes the header.
            var lines = contents.Split(NEW_LINE.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            // Loading never clears. Rows only add or overwrite entries, so call Clear first for a
            // fresh load.
            List<Language>               languageKeys = new List<Language>();
            List<LocalizeMataType> memtaKeys = new List<LocalizeMataType>();
            List<int>                    languageCols = new List<int>();
            // The lists are parallel, pairing each recognized header with its cell index. E.g. the
            // header Key,English,SortOrder,Korean gives languageKeys [English, Korean] with
            // languageCols [1, 3], and memtaKeys [SortOrder] with memtaCols [2].
            List<int>                    memtaCols = new List<int>();

            // 헤더 파싱 : 맨 윗줄에 속한 Column별 키를 리스트에 담아서 데이터를 담을 때 이 리스트를 참조한다.
            if (0 < lines.Length)
            {
                // Column 0 is the key column, so the loop starts at 1. Empty entries are kept so
                // each header position matches its cell position.
                var headers = lines[0].Split(SEPERATOR.ToCharArray(), StringSplitOptions.None);
                for( int i = 1; i < headers.Length; ++i)
                {
                    // An ArgumentException from IsDefined or Parse skips that header, so its
                    // column is ignored for every row.
                    try
                    {
                        //- Language 일 경우
                        if(Enum.IsDefined(typeof(Language), headers[i]))
                        {
                            // IsDefined compares names case-sensitively, so the header must match
                            // a Language name exactly; a name that also exists in LocalizeMataType
                            // is taken as a language.
                            var tempParseLanguage = (Language)Enum.Parse(typeof(Language), headers[i], true);
                            languageKeys.Add(tempParseLanguage);
                            languageCols.Add(i);
                        }
                        //- Metat 일 경우
                        else if(Enum.IsDefined(typeof(LocalizeMataType), headers[i]))
                        {
                            var tempParse = (LocalizeMataType)Enum.Parse(typeof(LocalizeMataType), headers[i], true);
                            memtaKeys.Add(tempParse);
                            memtaCols.Add(i);
                        }
                        else continue;

                    }
                    catch (ArgumentException)
                    {
                    }
                }
            }

            // 줄 하나씩 파싱한다.
            for (int i = 1; i < lines.Length; ++i)
            {
                var cells = lines[i].Split(SEPERATOR.ToCharArray(), StringSplitOptions.None);
                // The key goes through DecodeText like the values. A decoded key that ends up
                // empty is dropped by SetToDB and SetToMetaDB.
                var key   = cells[0];

                // 각 칼럼별 데이터를 LocalizationData에 저장한다.
                for(int col = 0; col < languageKeys.Count; ++col)
                {
                    // A row with fewer cells than this column's index skips the column instead of
                    // throwing, so trailing cells may be left out.
                    if (cells.Length <= languageCols[col])
                        continue;

                    // Each value is read from the cell at its header's position.
                    SetToDB(languageKeys[col], DecodeText(key), DecodeText(cells[languageCols[col]]));
                }

                //- Meta 정보도 저장한다.
                for(int col = 0; col < memtaKeys.Count; ++col)
                {
                    if (cells.Length <= memtaCols[col])
                        continue;

                    // Meta cells follow the same rules, stored under the same decoded key.
                    SetToMetaDB(DecodeText(key), memtaKeys[col], DecodeText(cells[memtaCols[col]]));
                }
            }
        }

        public static string DecodeText(string text)
        {
            StringBuilder builder = new StringBuilder();

            // Doubled quotes are collapsed first, so the two-quote branch below is reached only by
            // text that began and ended with four quote marks.
            text = text.Replace("\"\"", "\"");

            //""로 시작하지 않으면 trim하지 않는다
            if (text.StartsWith("\"\"") && text.EndsWith("\"\""))
            {
                builder.Append(text.Mid(2, text.Length - 2));
            }
            //"로 시작하지 않으면 trim하지 않는다
            else if (text.StartsWith("\"") && text.EndsWith("\""))
            {
                builder.Append(text.Mid(1, text.Length - 1));
            }
            else
            {
                builder.Append(text);
            }

            // Backslash-r, backslash-n and backslash-t written as two characters become real
            // control characters. Any doubled quotes left are then collapsed again, so a cell like
            // Line1 backslash-n Line2 comes out as two lines.
            return builder
                .Replace("\\r", "\r")
                .Replace("\\n", "\n")
                .Replace("\\t", "\t")
                .Replace("\"\"", "\"")
                .ToString();
        }

        private string EncodeText(string text)
        {
            StringBuilder builder = new StringBuilder(text);

            // Control characters are turned back into the two-character escapes that DecodeText
            // expands.
            builder
                .Replace("\r", "\\r" )
                .Replace("\n", "\\n" )
                .Replace("\t", "\\t" );
            if (isTsv == true)
            {
                builder
                    .Replace( "\"", "\"\"");
                // The wrap test reads the original text, not the builder. Text already starting
                // and ending with a quote is therefore not wrapped, even though its quotes were
                // doubled.
                if (false == (text.StartsWith("\"") && text.EndsWith("\"")))
                {
                    // E.g. a,b becomes a,b inside quotes, and a"b becomes a""b inside quotes.
                    if (true == text.Contains(',') || true == text.Contains('"'))
                    {
                        builder.Insert(0, "\"");
                        builder.Append("\"");
                    }
                }
            }

            return builder.ToString();
        }

        public static string TrimText(string text)
        {
            StringBuilder builder = new StringBuilder();
            // Trim strips every leading and trailing quote, not just one pair, then the same
            // escape expansion as DecodeText runs. E.g. ""x"" becomes x.
            builder.Append(text.Trim( new char[] { '"' }));
            return builder
                .Replace("\\r", "\r")
                .Replace("\\n", "\n")
                .Replace("\\t", "\t")
                .Replace("\"\"", "\"")
                .ToString();
        }


        /// <summary>
        /// Json 포맷의 글들을 로드해서 LocalizationData에 저장하는 함수
        /// key는 기획측에서 사용한 엑셀 시트의 Key랑 동일(단 /로 사용)
        /// </summary>
        public void LoadJson(string jsonText, string fileName)
        {
            Dictionary<string, LocalizationJson> localizationJson;

            // Null or empty JSON returns before any data changes.
            if(String.IsNullOrEmpty(jsonText))
                return;

            try
            {
                localizationJson = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, LocalizationJson>>(jsonText);
            }
            catch (Exception e)
            {
                // A deserialization failure logs the file name and the exception, and leaves the
                // data unchanged.
                Debug.LogWarning("LoadJson Exception : " + fileName);
                Debug.LogError(e.ToString());
                return;
            }

            // The property names of LocalizationJson decide where each value goes. A name that
            // parses as a Language fills that table, one that parses as a LocalizeMataType fills
            // meta, and any other is ignored.
            var jsonProperties = typeof(LocalizationJson).GetProperties();

            // Top-level JSON keys are used as localization keys as they are, without DecodeText.
            foreach(var key in localizationJson.Keys)
            {
                var json = localizationJson[key];

                foreach(var jsonProperty in jsonProperties)
                {
                    // Language 일 경우
                    if (EnumEx.IsParsable(typeof(Language), jsonProperty.Name, false))
                    {
                        var language = EnumEx.Parse<Language>(jsonProperty.Name, false);
                        // The as cast gives null for an absent or non-string value. SetToDB then
                        // skips it, so a missing JSON field leaves existing text in place.
                        var text = jsonProperty.GetValue(json) as string;

                        SetToDB(language, key, text);
                    }
                    // Metat 일 경우
                    else if (EnumEx.IsParsable(typeof(LocalizeMataType), jsonProperty.Name, false))
                    {
                        var memtaKeys = EnumEx.Parse<LocalizeMataType>(jsonProperty.Name, false);
                        var text = jsonProperty.GetValue(json) as string;
                    
                        SetToMetaDB(key, memtaKeys, text);
                    }
                }

                // This runs after the property loop, so the file name replaces any FileName meta
                // value the loop stored for this key.
                if(fileName != null)
                {
                    // 파일명도 메타정보에 추가
                    SetToMetaDB(key, LocalizeMataType.FileName, fileName);
                }
            }
        }

        #endregion
    }
}
