namespace S57FileDataBase
{
    /// <summary>
    /// Name, type and byte length of one subfield, as a Table reads them from a field description.
    /// A length of 0 marks a variable-length subfield.
    /// </summary>
    public class FieldAttribute
    {
        public string Name = "";
        public string DataType = "";
        public int DataLength;
    }
}
