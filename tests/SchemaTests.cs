/*
 * Checks element file names and package short names, that Sort keeps declared order, how schemas
 * link fields to tables within and across packages, and how message and enumeration types resolve
 * from the package namespace. The cross-package cases compare results before and after the schemas
 * join one container.
 */
using System;
using raksha;
using Xunit;
using static raksha.Tests.Schemas;

namespace raksha.Tests {
    public class SchemaTests {
        [Fact]
        public void FileNameIsPackageThenMessageThenEnumeration() {
            var message = new MessageElement { name = "Item" };
            var enumeration = new EnumElement { name = "Colour" };
            // The file name prefers the package, then the message, then the enumeration, and an
            // element with none gives null. ToString gives the same name.
            Assert.Equal("package", new TopLevelElement { package = new PackageElement(), message = message }.GetFilename());
            Assert.Equal("Item", new TopLevelElement { message = message, enumeration = enumeration }.ToString());
            Assert.Equal("Colour", new TopLevelElement { enumeration = enumeration }.GetFilename());
            Assert.Null(new TopLevelElement().GetFilename());
            // shortName is the last dotted segment, or the whole name when there is no dot.
            Assert.Equal("shop", new PackageElement { name = "com.acme.shop" }.shortName);
            Assert.Equal("shop", new PackageElement { name = "shop" }.shortName);
        }

        [Fact]
        public void SortLeavesEveryElementInItsDeclaredOrder() {
            var element = Message("Item", Field("b", FieldType.Int32), Field("a", FieldType.Int32));
            element.package = new PackageElement { name = "shop" };
            element.enumeration = new EnumElement { name = "Colour", values = new[] { new EnumValueElement { name = "Z" }, new EnumValueElement { name = "A" } } };
            element.Sort();
            Assert.Equal("b", element.message.fields[0].name);
            Assert.Equal("Z", element.enumeration.values[0].name);
        }

        [Fact]
        public void SchemasLinkFieldsToTablesAcrossPackages() {
            var items = new FieldElement { name = "items", contract = FieldContract.Repeated, type = FieldType.Embedded, table = "Item" };
            var supplier = new FieldElement { name = "supplier", type = FieldType.Reference, table = "Supplier", tablePackage = "trade" };
            var colour = new FieldElement { name = "colour", type = FieldType.Enumeration, table = "Colour" };
            // Without a container, tables in the same package link, whether to a message such as
            // Item or an enumeration such as Colour, while supplier's link into trade stays null.
            var shop = new SuperSchema(new[] { Package("shop", "ShopDatabase"), Message("ShopDatabase", items), Message("Item", supplier, colour), Enumeration("Colour") });
            var trade = new SuperSchema(new[] { Package("trade", "TradeDatabase"), Message("TradeDatabase"), Message("Supplier") });
            var item = shop.GetMessage("Item", null);
            Assert.Same(item, items.tableType);
            Assert.Same(item, supplier.Parent);
            Assert.Equal("Colour", colour.tableType.name);
            Assert.IsType<EnumElement>(colour.tableType);
            Assert.Null(supplier.tableType);
            Assert.Null(shop.Container);

            var container = new SchemaContainer();
            container.Add(shop);
            // After both adds, supplier links to trade's Supplier, and GetMessage with a package
            // name searches the sibling schema. An unknown message or package gives null.
            container.Add(trade);
            var supplierMessage = trade.GetMessage("Supplier", null);
            Assert.Same(container, shop.Container);
            Assert.Same(supplierMessage, supplier.tableType);
            Assert.Same(supplierMessage, shop.GetMessage("Supplier", "trade"));
            Assert.Same(item, trade.GetMessage("Item", "shop"));
            Assert.Same(trade, supplierMessage.schema);
            Assert.Equal("trade", supplierMessage.package.name);
            Assert.Null(shop.GetMessage("Nothing", "trade"));
            Assert.Null(shop.GetMessage("Item", "nowhere"));
            // The root message is the one named by the package's containerName.
            Assert.Equal("ShopDatabase", shop.GetRootMessage().name);
            Assert.Equal("TradeDatabase", trade.GetRootMessage().name);
        }

        [Fact]
        public void TypesResolveLazilyFromThePackageNamespace() {
            var colour = Enumeration("Colour");
            var schema = new SuperSchema(new[] { Package("shop", null), Message("Item"), Message("Ghost"), colour });
            var item = schema.GetMessage("Item", null);
            // The type is null while the schema stands alone. Once the schema joins a container,
            // the test expects shop.Item and shop.Colour without calling ResolveTypes, while
            // Ghost, which has no class, stays null.
            Assert.Null(item.type);
            new SchemaContainer().Add(schema);
            Assert.Equal(typeof(shop.Item), item.type);
            Assert.Equal(typeof(shop.Colour), colour.enumeration.type);
            Assert.Null(schema.GetMessage("Ghost", null).type);
        }

        [Fact]
        public void ResolveTypesThrowsForAMissingClassOnlyWhenAsked() {
            var schema = new SuperSchema(new[] { Package("shop", null), Message("Ghost") });
            var container = new SchemaContainer();
            container.Add(schema);
            // shop has no Ghost class, so asking to throw raises TypeLoadException. Passing a null
            // assembly searches every loaded assembly and, without throwing, leaves the type null.
            Assert.Throws<TypeLoadException>(() => container.ResolveTypes(typeof(shop.Item).Assembly, true));
            container.ResolveTypes(null, false);
            Assert.Null(schema.GetMessage("Ghost", null).type);
        }
    }
}
