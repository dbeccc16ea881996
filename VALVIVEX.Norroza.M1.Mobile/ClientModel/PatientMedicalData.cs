/*
 * Groups PatientFileEntry objects by their TypeInternal code and keeps an ordered list of the
 * types seen. Add fills three structures that share the same keys: the entry lists, one
 * FileEntryTypeInfo per type, and the type list whose order FileEntryTypes reports. Reorder
 * rearranges only that list, so it belongs after the entries are added. Clear empties all three
 * together.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    public class FileEntryTypeInfo

    {
        public string Type { get; set; }
        public string TypeInternal { get; set; }
        public string TypeName { get; set; }
    }

    public class PatientMedicalData
    {
        private Dictionary<string, List<PatientFileEntry>> dict = new Dictionary<string, List<PatientFileEntry>>();
        Dictionary<string, FileEntryTypeInfo> dictTypInfo = new Dictionary<string, FileEntryTypeInfo>();
        List<MedicalDataType> types = new List<MedicalDataType>();

        /// <summary>
        /// Counts distinct types, not entries.
        /// </summary>
        public int Count { get { return dict.Count; } }

        /// <summary>
        /// Walks the arguments from last to first and moves each match to the front, so the given
        /// ids end up first in the order given. For example, [A,B,C,D] with ("C","A") becomes
        /// [C,A,B,D]. Unknown ids are skipped.
        /// </summary>
        public void Reorder(params string[] fileEntryTypes)
        {
            for (int i = fileEntryTypes.Length - 1; i >= 0; i--)
            {
                string t = fileEntryTypes[i];
                var matches = types.Where(x => x.id.Equals(t));
                if (matches.Count() > 0)
                {
                    var y = matches.First();
                    types.Remove(y);
                    types.Insert(0, y);
                }
            }
        }

        public void Reorder()
        {
            // Sorts by the OrderNr of each type's first entry, then by name. This discards any
            // order that the other overload set.
            types = types.OrderBy(x => x.orderNr).ThenBy(x => x.name).ToList();
        }

        public string[] FileEntryTypes { get { return types.Select(x => x.id).ToArray(); } }

        public FileEntryTypeInfo GetFileEntryTypeInfo(string fileEntryTypeInternal)
        {
            return dictTypInfo[fileEntryTypeInternal];
        }

        public PatientFileEntry[] this[string fileEntryTypeInternal]
        {
            get
            {
                // Returns a fresh array, so callers cannot change the stored list. An unknown type
                // throws KeyNotFoundException.
                return dict[fileEntryTypeInternal].ToArray();
            }
        }

        public void Clear()
        {
            dict.Clear();
            dictTypInfo.Clear();
            types.Clear();
        }

        public void Add(PatientFileEntry entry)
        {
            List<PatientFileEntry> list = null;

            if (!dict.ContainsKey(entry.TypeInternal))
            {
                list = new List<PatientFileEntry>();
                dict.Add(entry.TypeInternal, list);
                // Only the first entry of a type sets its name and order. Later entries with
                // different values do not change them.
                types.Add(new MedicalDataType { id = entry.TypeInternal, name = entry.TypeName, orderNr = entry.OrderNr });
            }
            else
            {
                list = dict[entry.TypeInternal];
            }

            list.Add(entry);

            if (!dictTypInfo.ContainsKey(entry.TypeInternal))
            {
                dictTypInfo.Add(entry.TypeInternal, new FileEntryTypeInfo
                {
                    Type = entry.Type,
                    TypeInternal = entry.TypeInternal,
                    TypeName = entry.TypeName
                });
            }
        }
    }
}
