/*
 * A List<T> whose stored form is its JSON array text: RawValue serializes the whole list each time
 * it is read, and FromRawValue deserializes such text into a new ListField. For example, a
 * ListField<int> holding 1 and 2 gives "[1,2]". ToCustomList copies any sequence into a new
 * ListField so it can be used where this field type is expected.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using SilvervineServerEngine;

namespace EvtaRel
{
    public class ListField<T> : List<T>, ICustomFieldType<string>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ListField() : base() { }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ListField(int capacity) : base(capacity) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ListField(IEnumerable<T> collection) : base(collection) { }

        public string RawValue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return JsonConvert.SerializeObject(this); }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ListField<T> FromRawValue(string rawValue)
        {
            return JsonConvert.DeserializeObject<ListField<T>>(rawValue);
        }
    }
    
    public static class ListFieldExt
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ListField<T> ToCustomList<T>(this IEnumerable<T> collection)
        {
            return new ListField<T>(collection);
        }
    }
}
