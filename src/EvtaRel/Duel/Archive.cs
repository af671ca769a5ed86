/*
 * Counts events in a tree of Records nodes addressed by key paths, optionally with string data
 * attached. Record walks a key list from the top-level dictionary down through each node's
 * DataDic, adding to Data at every level and creating missing nodes, while Get and GetList follow
 * the same path and read the last node. Reset clears the whole tree or only one top-level entry,
 * and the copy constructor and Clone go through CopyCollection.Clone.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    public class Archive : ICloneable
    {
        
        /// <summary>
        /// Top-level nodes; each Records holds its own DataDic of child nodes, forming the path
        /// tree.
        /// </summary>
        private Dictionary<string, Records> recordDic;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Archive()
        {
            recordDic = new Dictionary<string, Records>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [JsonConstructor]
        public Archive(Dictionary<string, Records> recordDic)
        {
            // Keeps the given dictionary as is, unlike the copy constructor, which passes it
            // through CopyCollection.Clone.
            this.recordDic = recordDic;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Archive(Archive archive)
        {
            recordDic = CopyCollection.Clone(archive.recordDic);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Record(List<string> keyList, int amount = 1)
        {
            Dictionary<string, Records> dic = recordDic;
            // Every existing node on the path gains amount, so a parent's Data also counts records
            // made under its children; e.g. if "a" holds 2, Record(["a","b"], 3) makes it 5. An
            // empty key list records nothing.
            foreach (var key in keyList)
            {
                if(dic.ContainsKey(key))
                {
                    dic[key].Data += amount;
                    dic = dic[key].DataDic;
                }
                else
                {
                    var records = new Records(amount);
                    
                    dic.Add(key, records);
                    dic = records.DataDic;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Record(List<string> keyList, List<string> dataList, int amount = 1)
        {
            Dictionary<string, Records> dic = recordDic;
            foreach (var key in keyList)
            {
                if(dic.ContainsKey(key))
                {
                    dic[key].Data += amount;
                    // The same data entries are appended at every existing level of the path, not
                    // only at the last node.
                    dic[key].DataList.AddRange(dataList);
                    dic = dic[key].DataDic;
                }
                else
                {
                    var records = new Records(dataList,amount);
                    
                    dic.Add(key, records);
                    dic = records.DataDic;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Get(List<string> keyList)
        {
            int retVal = 0;
            Dictionary<string, Records> dic = recordDic;

            foreach (var key in keyList)
            {
                if (dic.ContainsKey(key))
                {
                    retVal = dic[key].Data;
                    dic = dic[key].DataDic;
                }
                else
                {
                    // A missing key at any depth gives 0, the same result as a node whose count is
                    // 0; an empty key list also returns 0.
                    return 0;
                }
            }

            return retVal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Get(string key)
        {
            return recordDic.ContainsKey(key) ? recordDic[key].Data : 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetList(List<string> keyList)
        {
            List<string> retVal = new List<string>();
            Dictionary<string, Records> dic = recordDic;

            foreach (var key in keyList)
            {
                if (dic.ContainsKey(key))
                {
                    // Returns the node's own DataList reference, so changes the caller makes to it
                    // alter the archive.
                    retVal = dic[key].DataList;
                    dic = dic[key].DataDic;
                }
                else
                {
                    return new List<string>();
                }
            }

            return retVal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Reset()
        {
            recordDic.Clear();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Reset(string key)
        {
            if (recordDic.ContainsKey(key))
            {
                // Only the top-level node is zeroed; its DataDic children keep their counts and
                // data.
                recordDic[key].DataList.Clear();
                recordDic[key].Data = 0;
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Clone()
        {
            return new Archive(this);
        }
    }
}
