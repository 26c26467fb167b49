using System.Collections.Generic;

namespace S57FileDataBase
{
    public class Record
    {
        public Record()
        {
            fields = new List<RecordField>();
        }

        public List<RecordField> fields;
        /// <summary>
        /// Adds the specified field.
        /// </summary>
        /// <param name="field">The field.</param>
        public void AddField(RecordField field)
        {
            fields.Add(field);
        }

        /// <summary>
        /// Adds the specified field.
        /// </summary>
        /// <param name="field">The field.</param>
        public void AddField(RecordField[] field)
        {
            // Appends the array's fields in their array order after any existing fields.
            fields.AddRange(field);
        }

        /// <summary>
        /// Gets the record field.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public RecordField GetRecordField(int index)
        {
            if (index >= 0 && index < fields.Count)
            {
                return fields[index];
            }
            // Out-of-range indexes give null instead of an exception.
            return null;
        }


        /// <summary>
        /// Gets the record field.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns></returns>
        public RecordField GetRecordField(string fieldName)
        {
            // Scans in insertion order, so when two fields share a name the first one added is
            // returned; the comparison is exact and case-sensitive.
            foreach (RecordField field in fields)
            {
                if (field.Attr.Name == fieldName)
                {
                    return field;
                }
            }
            // Null signals that no field has this name, so callers must check before use.
            return null;
        }
    }
}
