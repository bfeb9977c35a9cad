// Stand-in for the JsonFx package, which NuGet does not serve here: only the one attribute that
// raksha uses, marking members that the JSON serializer leaves out.
using System;

namespace JsonFx.Json {
    public class JsonIgnoreAttribute : Attribute {
    }
}
