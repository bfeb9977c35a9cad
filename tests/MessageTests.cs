using raksha;
using Xunit;
using static raksha.Tests.Schemas;

namespace raksha.Tests {
    public class MessageTests {
        static string[] Names(FieldElement[] fields) {
            return System.Array.ConvertAll(fields, f => f.name);
        }

        [Fact]
        public void AllFieldsMergeOneOfBaseAndInheritedFields() {
            var shape = new MessageElement { name = "Shape", fields = new[] { Field("name", FieldType.String) },
                oneOf = new[] { Field("Circle", FieldType.Embedded, table: "Circle"), Field("Square", FieldType.Embedded, table: "Square") } };
            var derived = Message("Derived", Field("a", FieldType.Int32), Field("base", FieldType.Embedded, table: "Base"), Field("c", FieldType.Int32));
            derived.message.baseField = "base";
            var inheriting = new MessageElement { name = "Inheriting", fields = new[] { Field("a", FieldType.Int32) }, inheritedFields = new[] { Field("z", FieldType.Int32) } };
            new SuperSchema(new[] {
                Package("shop", null), new TopLevelElement { message = shape },
                Message("Circle", Field("radius", FieldType.Double)), Message("Square", Field("side", FieldType.Double)),
                derived, Message("Base", Field("x", FieldType.Int32), Field("y", FieldType.Int32)),
                new TopLevelElement { message = inheriting }
            });

            Assert.Equal(new[] { "name", "radius", "side" }, Names(shape.GetAllFields()));
            Assert.Same(shape.GetAllFields(), shape.GetAllFields());
            Assert.Equal(new[] { "name", "radius" }, Names(shape.GetAllFields(new shop.Circle())));
            Assert.Equal(new[] { "name" }, Names(shape.GetAllFields("unmatched")));
            Assert.Equal(new[] { "x", "y", "a", "c" }, Names(derived.message.GetAllFields()));
            Assert.Equal(new[] { "a", "z" }, Names(inheriting.GetAllFields()));
        }
    }
}
