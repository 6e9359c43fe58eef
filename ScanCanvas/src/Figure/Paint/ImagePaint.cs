/*
 * A paint that refers to another figure by integer ID and round-trips through a one-element XML
 * string such as the one that ToString writes.
 */
namespace ScanCanvas.Figure.Paint {
  using global::System.Xml.Linq;

  public class ImagePaint : IPaint {
    public int ID { get; private set; }

    public IFigure Image { get; private set; }

    public long Color => 0;

    public IPaint Parse(long defaultColor) => this;

    public ImagePaint(int id) {
      this.ID = id;
    }

    public void SetImage(IManager manager) {
      // Image stays null until this runs, and becomes null when Find returns nothing or something
      // that is not an IFreeForm.
      this.Image = (manager.Find(this.ID) as IFreeForm)?.Figure;
    }

    // <image id="1" />
    public static ImagePaint Parse(string str) {
      var element = XElement.Parse(str);
      var id = element.Attribute("id")?.Value;
      return new ImagePaint(int.Parse(id));

    }

    public override string ToString() {
      return $"<image id=\"{this.ID}\" />";
    }
  }
}
