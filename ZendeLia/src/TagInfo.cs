/*
 * Carries one tag's descriptive fields as plain strings, and IsValid requires a non-blank Server
 * and Name.
 */
namespace ZendeLia {
    public class TagInfo {
        public string Server { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string TagType { get; set; }
        public string DataType { get; set; }
        public string DateCreated { get; set; }
        public string CreatedBy { get; set; }

        public bool IsValid() {
            // Whitespace-only values count as blank; the other fields are not checked.
            return !string.IsNullOrWhiteSpace(Server) && !string.IsNullOrWhiteSpace(Name);
        }
    }
}
