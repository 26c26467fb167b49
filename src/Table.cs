/*
 * Builds a table schema from a byte sequence holding field names and a format list, then cuts raw
 * field bytes into Record objects using that schema. CreateTable must run first: it splits the
 * names, gives each a type and length parsed by ParseFieldType and ConvertTo, and puts an "ID"
 * field at index 0. AddRecord then walks mFields in that order, taking fixed-length fields by byte
 * count and variable-length ones up to a byte 31, and appends one or more records to the caller's
 * list.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace S57FileDataBase
{
    public class Table
    {
        private string mName;

        /// <summary>
        /// Schema in record order. After a successful CreateTable, index 0 is the added ID field,
        /// and AddRecord refuses to run with fewer than two entries.
        /// </summary>
        private List<FieldAttribute> mFields;

        public string Name
        {
            get
            {
                return mName;
            }
        }
        public Table()
        {
            mFields = new List<FieldAttribute>();
        }

        /// <summary>
        /// Maps a format code to a type name in f and a length in k, returning false for an empty
        /// code or an unknown first character. For example, "B(40)" gives FLOAT with length 5, and
        /// "b14" gives type "b1" with length 4.
        /// </summary>
        private bool ParseFieldType(string a, ref string f, ref int k)
        {
            int o;
            if (a.Length < 1)
            {
                return false;
            }
            char v = a[0];
            switch (v)
            {
                case 'R':
                    f = "BIT";
                    return ConvertTo(a.Substring(1), ref k);
                case 'I':
                    f = "INTEGER";
                    return ConvertTo(a.Substring(1), ref k);
                case 'b':
                    {
                        // Only the exact form b, then 1 or 2, then one digit from 1 to 8 is
                        // accepted, and that digit becomes the length directly.
                        if (a.Length != 3
                            || (a[1] != '1' && a[1] != '2')
                            || a[2] <= '0'
                            || a[2] >= '9')
                        {
                            return false;
                        }

                        f = a.Substring(0, 2);
                        k = Convert.ToInt32(a.Substring(2));
                        return true;
                    }
                case 'A':
                    {
                        f = "C";
                        return ConvertTo(a.Substring(1), ref k);
                    }
                case 'B':
                    f = "FLOAT";
                    o = 0;
                    if (!ConvertTo(a.Substring(1), ref o))
                    {
                        return false;
                    }
                    // The width is given in bits and stored in bytes, so a width not divisible by
                    // 8 is rejected. An empty or "()" width leaves o at 0, giving length 0.
                    if (o % 8 != 0)
                    {
                        return false;
                    }
                    k = o / 8;
                    return true;
                case '@':
                    f = "INT";
                    k = 0;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Transform int32
        /// </summary>
        private bool ConvertTo(string a, ref int result)
        {
            string t;
            int o;
            // Accepts either an empty string, which yields 0, or a parenthesised run of decimal
            // digits such as "(12)"; anything else returns false. An empty "()" returns true
            // without touching result, so the caller's earlier value stands.
            if (a == string.Empty)
            {
                result = 0;
                return true;
            }
            if (a.Length < 2)
            {
                return false;
            }
            if (a[0] != '(')
            {
                return false;
            }
            if (a[a.Length - 1] != ')')
            {
                return false;
            }
            t = "";
            for (o = 1; o < a.Length - 1; o++)
            {
                if (a[o] < '0' || a[o] > '9')
                {
                    return false;
                }
                t += a[o];
            }
            if (t != string.Empty)
            {
                // A digit run too large for Int32 makes Convert.ToInt32 throw an OverflowException
                // rather than return false.
                result = Convert.ToInt32(t);
            }
            return true;
        }

        public bool CreateTable(string tableName,
            byte[] order)
        {
            StringBuilder s = new StringBuilder(), num = new StringBuilder();
            StringBuilder format;
            bool flag = true;
            int i, j, index, start;
            int length, distance;
            string s_type;
            var fields = new List<FieldAttribute>();
            FieldAttribute field;

            // Bytes before the first 31 form the name list and every later non-31 byte forms the
            // format list; the 31 bytes themselves are dropped.
            for (i = 0; i < order.Length; i++)
            {
                if (order[i] == 31)
                {
                    flag = false;
                }
                else
                {
                    if (flag)
                        s.Append((char)order[i]);
                    else
                        num.Append((char)order[i]);
                }
            }

            //处理名字
            field = new FieldAttribute();
            for (i = 0; i < s.Length; i++)
            {
                // A name segment shorter than four characters is not stored at a '!'. The same
                // FieldAttribute keeps collecting, so the following characters are appended to it.
                if (s[i] == '!')
                {
                    if (field.Name.Length < 4)
                        continue;
                    fields.Add(field);
                    field = new FieldAttribute();
                }
                else
                {
                    field.Name = field.Name + s[i];
                }
                // The final name has no trailing '!', so it is added when the last character is
                // reached.
                if (i == s.Length - 1)
                {
                    fields.Add(field);
                }
            }

            //处理字段
            format = new StringBuilder();
            start = 0;
            // The first and last characters of the format list are skipped, and items are split on
            // ','. Example: "(A,2b12)" yields "A", applied to field 0 as C, then "2b12", whose
            // leading 2 repeats type b1 with length 2 over fields 1 and 2.
            for (i = 1; i < num.Length - 1; i++)
            {
                if (num[i] != ',' && i != num.Length - 2)
                {
                    format.Append(num[i]);
                    continue;
                }
                // The last item has no trailing comma, so its final character is appended here
                // before it is parsed.
                if (i == num.Length - 2)
                {
                    format.Append(num[i]);
                }

                distance = 1;
                s_type = "";
                length = 0;
                j = 0;
                while (j < format.Length && format[j] >= '0' && format[j] <= '9')
                {
                    j++;
                }

                // An item made only of digits keeps the defaults: one field with an empty type and
                // length 0.
                if (j < format.Length)
                {
                    if (j > 0)
                    {
                        distance = Convert.ToInt32(format.ToString(0, j));
                    }

                    //处理类型
                    if (!ParseFieldType(format.ToString(j, format.Length - j), ref s_type, ref length))
                    {
                        return false;
                    }
                }

                // Each item covers the next distance fields. Running past the end of the name list
                // fails the whole call, leaving mFields and mName as they were, since both are
                // assigned only after this loop.
                for (index = start; index < distance + start; index++)
                {
                    if (index < 0 || index >= fields.Count)
                    {
                        return false;
                    }
                    fields[index].DataType = s_type;
                    fields[index].DataLength = length;
                }
                start += distance;
                format = new StringBuilder();
            }

            if (fields.Count < 1)
            {
                return false;
            }

            mFields = fields;

            // The ID field is inserted after the format is applied, so format items index names
            // from 0 without counting it.
            field = new FieldAttribute();
            field.Name = "ID";
            field.DataType = "C";
            mFields.Insert(0, field);

            mName = tableName;
            return true;
        }

        /// <summary>
        /// Add new Records to the collection
        /// </summary>
        public bool AddRecord(byte[] id, byte[] fields, string name,
            ref List<Record> newRecordCollect)
        {
            bool flag = false;
            int initialPos = 0;
            Record newRecord;
            RecordField newField;
            int i;
            int index = 0;
            int fLength = 0;

            // Needs the ID field and at least one parsed field, so CreateTable must have succeeded
            // first.
            if (mFields.Count < 2)
            {
                return false;
            }
            // A first real field name starting with '*' marks a repeating group: the do-while
            // keeps cutting records from the same buffer while bytes remain. Otherwise one record
            // is built.
            if (mFields[1].Name[0] == '*')
            {
                flag = true;
            }

            do
            {
                newRecord = new Record();

                //导入ID
                newField = new RecordField();
                newField.Attr.DataLength = mFields[0].DataLength;
                newField.Attr.DataType = mFields[0].DataType;
                newField.Attr.Name = mFields[0].Name;
                newField.Field = new byte[id.Length];
                Array.Copy(id, newField.Field, id.Length);
                // The ID field takes the whole id array, and its DataLength is overwritten by the
                // byte count copied.
                newField.Attr.DataLength = newField.Field.Length;
                newRecord.AddField(newField);

                for (i = 1; i < mFields.Count; i++)
                {
                    newField = new RecordField();
                    newField.Attr.DataLength = mFields[i].DataLength;
                    newField.Attr.DataType = mFields[i].DataType;
                    newField.Attr.Name = mFields[i].Name;
                    fLength = 0;

                    // Fixed-length field: when the slice would overrun the buffer, the copy is
                    // skipped and the field stays all zero bytes, but initialPos still advances.
                    if (mFields[i].DataLength != 0)
                    {
                        fLength = mFields[i].DataLength;
                        newField.Field = new byte[fLength];
                        if (fields.Length != 0 && initialPos + fLength <= fields.Length)
                        {
                            Array.Copy(fields, initialPos, newField.Field, 0, fLength);
                        }
                        initialPos += fLength;
                    }
                    else
                    {
                        // Variable-length field: bytes are taken up to the next 31 or the end of
                        // the buffer, and initialPos skips the data plus one separator byte, or
                        // two when name is "FIELD". Example: "AB",31,"CD",31 with two such fields
                        // gives lengths 2 and 2 and ends at 6.
                        for (index = initialPos; index < fields.Length; index++)
                        {
                            if (fields[index] == 31)
                            {
                                break;
                            }
                            fLength++;
                        }

                        newField.Field = new byte[fLength];
                        if (fields.Length != 0)
                        {
                            Array.Copy(fields, initialPos, newField.Field, 0, fLength);
                        }
                        if (name == "FIELD")
                        {
                            initialPos = initialPos + fLength + 2;
                        }
                        else
                        {
                            initialPos = initialPos + fLength + 1;
                        }
                    }

                    // Once initialPos passes the buffer end, the method returns true at once; this
                    // field and the record being built are not added.
                    if (initialPos > fields.Length)
                    {
                        return true;
                    }

                    newField.Attr.DataLength = newField.Field.Length;
                    newRecord.AddField(newField);
                }
                // Records are appended to the caller's list, which is never cleared here.
                newRecordCollect.Add(newRecord);
            } while (initialPos < fields.Length && flag);

            return true;
        }
    }
}
