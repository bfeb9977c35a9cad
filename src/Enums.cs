/*
 * Enumerations for a field's cardinality, its value kind (including embedded messages, references
 * and enumerations), and a time unit with one member.
 */
namespace raksha {
    public enum FieldContract {
        Optional,
        Required,
        Repeated
    }

    public enum FieldType {
        String,
        Boolean,
        Int32,
        Sint32,
        Uint32,
        Int64,
        Sint64,
        Uint64,
        Double,
        Float,
        Bytes,
        Colour,
        Formula,
        DateTime,
        Duration,
        Enumeration,
        Embedded,
        Reference,
        ExtensionDictionary
    }

    public enum TimeSpanUnit {
        None
    }
}
