/*
 * Groups patient file entries by their exact EffectiveDate and tracks the earliest and latest year
 * seen, with zero meaning no entry yet; Add keeps the groups and years in step, and Clear resets
 * both.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    public class PatientFileData
    {
        /// <summary>
        /// Keys are full DateTime values, so two entries on the same day but at different times
        /// land in separate groups.
        /// </summary>
        private Dictionary<DateTime, List<PatientFileEntry>> dict = new Dictionary<DateTime, List<PatientFileEntry>>();

        private int _minYear;
        private int _maxYear;

        public int MinYear
        {
            get { return _minYear; }
            private set { _minYear = value; }
        }
        public int MaxYear
        {
            get { return _maxYear; }
            private set { _maxYear = value; }
        }
        public int Count
        {
            get { return dict.Count; }
        }
        public DateTime[] Dates
        {
            get { return dict.Keys.ToArray(); }
        }
        /// <summary>
        /// Returns a copy of the group; an unknown date throws KeyNotFoundException.
        /// </summary>
        public PatientFileEntry[] this[DateTime date]
        {
            get { return dict[date].ToArray(); }
        }
        public void Clear()
        {
            dict.Clear();
            MinYear = 0;
            MaxYear = 0;
        }
        public void Add(PatientFileEntry entry)
        {
            List<PatientFileEntry> l = null;
            if (!dict.ContainsKey(entry.EffectiveDate))
            {
                l = new List<PatientFileEntry>();
                dict.Add(entry.EffectiveDate, l);
            }
            else
            {
                l = dict[entry.EffectiveDate];
            }
            l.Add(entry);
            // Zero doubles as "unset": adding 2015 then 2012 gives MinYear 2012 and MaxYear 2015,
            // the first entry having set both.
            if (entry.EffectiveDate.Year < MinYear || MinYear == 0)
            {
                MinYear = entry.EffectiveDate.Year;
            }
            if (entry.EffectiveDate.Year > MaxYear || MaxYear == 0)
            {
                MaxYear = entry.EffectiveDate.Year;
            }
        }
    }
}
