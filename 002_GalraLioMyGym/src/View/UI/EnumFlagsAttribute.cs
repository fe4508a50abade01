/*
 * An empty Unity property attribute that marks fields and carries no data.
 */
namespace GalraLio.MyGym.View.UI {
  using UnityEngine;

  public class EnumFlagsAttribute : PropertyAttribute {
    public EnumFlagsAttribute() { }
  }
}
