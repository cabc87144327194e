using System;
using System.Drawing;
using System.IO;
using Mono.Addins;

namespace Mivotor.Chromeleon.Common.Addins
{
  /// <summary>
  /// A menu command as its add-in description declares it:
  /// <c>&lt;MenuCommand id="..." type="Class, Assembly" name="..." description="..." image="resource name"/&gt;</c>.
  /// The type implements <see cref="Brimerel.Chromeleon.Sdk.Addins.IMenuCommand"/>.
  /// </summary>
  [ExtensionNode("MenuCommand")]
  public class MenuCommandNode : TypeExtensionNode
  {
    [NodeAttribute("name")]
    private string m_Name;

    [NodeAttribute("description")]
    private string m_Description;

    [NodeAttribute("image")]
    private string m_Image;

    public string Name
    {
      get { return m_Name; }
    }

    public string Description
    {
      get { return m_Description; }
    }

    /// <summary>The image resource of the add-in the node names; null where it names none or the add-in lacks it.</summary>
    public Image GetImage()
    {
      if (string.IsNullOrEmpty(m_Image) || Addin == null)
        return null;
      using (Stream stream = Addin.GetResource(m_Image))
      {
        if (stream == null)
          return null;
        using (var image = Image.FromStream(stream))
          return new Bitmap(image);
      }
    }
  }
}
