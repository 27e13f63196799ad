using ESRI.ArcGIS.JTXUI;
using Xunit;

namespace Tests
{
  public class StartTests
  {
    [Fact]
    public void PlainStartEndsAtTheLicenceMessage()
    {
      var form = new MainForm();
      bool run = true;
      MessageBoxes boxes = MessageBoxes.Answer(() => run = form.Initialize(new string[0]));
      Assert.False(run);
      Assert.Equal(new[] { "You donot have appropriate license." }, boxes.Texts);
      Assert.Equal(new[] { "Error" }, boxes.Captions);
      Assert.False(form.Visible);
    }
  }
}
