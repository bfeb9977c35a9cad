// The data classes that the test schemas of package "shop" bind to.
namespace shop {
    public class Item {
    }

    public enum Colour {
        Red
    }
}
