/*
 * Holds one field's raw bytes and its attribute, starting from an empty array rather than null.
 */
using System;

namespace S57FileDataBase
{
    public class RecordField
    {
        public FieldAttribute Attr;
        public Byte[] Field;
        public RecordField ()
        {
            Attr = new FieldAttribute();
            Field = new byte[0];
        }
    }
}
