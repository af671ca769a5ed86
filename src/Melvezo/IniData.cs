/*
 * Parses INI text into an ordered list of sections, each holding its key/value pairs in file
 * order. Load splits the content into non-empty lines, drops everything after ';' and trims each
 * line. It then classifies the line as a [section] header, as a key=value pair added to the latest
 * section, or as invalid, reported through Trace.Warning. Lookups are linear scans that return the
 * first match or null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;


namespace Melvezo
{
    /// <summary>INI 텍스트 분석 툴</summary>
    public partial class IniData
    {
        /**
        * @brief 섹션 정보
        */
        public class Section
        {
            /// <summary>섹션 이름</summary>
            public string Name;
            /// <summary>키&값 리스트</summary>
            public List<KeyValuePair<string,string>> KeyValues = new List<KeyValuePair<string, string>>();

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Section()
            {
            }
        }
    
        /// <summary>
        /// Sections are kept in file order. A repeated header adds another entry rather than
        /// merging, so FindSection only ever sees the first.
        /// </summary>
        public List<Section> Sections = new List<IniData.Section>();
    
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IniData()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IniData LoadFromFile(string path)
        {
            // A null read yields null instead of an IniData; otherwise the text goes to the string
            // constructor.
            var content = FileEx.ReadAllText(path);
            if (null == content)
                return null;

            return new IniData(content);
        }
        
        /// <summary>문서 분석</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Load(string content)
        {
            // 줄 단위로 분리후 코멘트 제거
            var lines = content.Split(Separator.LINE_SEPARATORS, StringSplitOptions.RemoveEmptyEntries);
            // Comments are stripped before any classification, so a ';' inside a value cuts it:
            // 'path=a;b' becomes 'path=a'.
            for (var i = 0; i < lines.Length; ++i)
                lines[i] = RemoveComment(lines[i]);

            // Previous sections are discarded, so calling Load again replaces the data rather than
            // merging with it.
            Sections.Clear();

            // 줄 단위 스캐닝
            Section curSection = null;
            for (int i = 0; i < lines.Length; ++i)
            {
                var line = lines[i];
                // Lines that become empty after comment removal, such as a lone '; note', are
                // skipped.
                if (line.IsNullOrEmpty())
                    continue;

                var sec = ExtractSectionName(line);
                // An empty name means the line isn't a header. '[]' and '[ ]' fall through to key
                // parsing and end up reported as invalid lines.
                if (false == sec.IsNullOrEmpty())
                {
                    curSection = new Section();
                    curSection.Name = sec;
                    Sections.Add(curSection);
                    continue;
                }

                var kv = ExtractKeyValue(line);
                if (kv.Key.IsNullOrEmpty() == false)
                {
                    // A pair that appears before the first header is warned about and dropped.
                    if (curSection == null)
                        Trace.Warning("IniData.Load(): Section required. Line: " + line);
                    else
                        curSection.KeyValues.Add(kv);
                    continue;
                }

                Trace.Warning("IniData.Load(): Invalid line: " + line);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Section FindSection(string sectionName)
        {
            foreach (var section in Sections)
            {
                if (section.Name == sectionName)
                    return section;
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string FindKey(string fullName)
        {
            // fullName has the form 'section.key'. When Slice can't split it on '.', the result is
            // null.
            if (false == fullName.Slice('.', out var sectionName, out var keyName))
                return null;

            var section = this.FindSection(sectionName);
            if (null == section)
                return null;

            // The first matching key wins; later duplicates in the same section are never
            // returned.
            foreach (var kv in section.KeyValues)
            {
                if (kv.Key == keyName)
                    return kv.Value;
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string RemoveComment(string line)
        {
            var pos = line.IndexOf(';');
            if (pos != -1)
                line = line.Substring(0, pos);

            return line.Trim();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsSection(string line)
        {
            // Load only passes non-empty trimmed lines, so indexing [0] stays in range.
            return (line[0] == '[' && line[line.Length - 1] == ']');
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ExtractSectionName(string line)
        {
            if (IsSection(line))
                return line.Substring(1, line.Length - 2).Trim();

            return string.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsKeyValue(string line)
        {
            // The line is split at the first '=', so values may contain '='. The '=' must be
            // neither first nor last: '=v' and 'k=' are rejected, so a key with an empty value
            // becomes an invalid line.
            var pos = line.IndexOf('=');
            if (pos == -1)
                return false;
            
            if (0 == pos)
                return false;

            return pos != (line.Length - 1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static KeyValuePair<string, string> ExtractKeyValue(string line)
        {
            if (false == IsKeyValue(line))
                return default(KeyValuePair<string, string>);

            var pos = line.IndexOf('=');
            line.Slice(pos, out var key, out var value);
            key = key.Trim();
            value = value.Trim();

            return new KeyValuePair<string, string>(key, value);
        }
    }
}
