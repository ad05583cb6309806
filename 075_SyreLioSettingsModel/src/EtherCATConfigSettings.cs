
/*
 * Empty settings category that only passes "EtherCATConfig" to CategoryItem.
 */
namespace SyreLio.Settings.Model
{
  public class EtherCATConfigSettings : CategoryItem
  {
    public EtherCATConfigSettings()
           : base("EtherCATConfig")
    {

    }
  }
}
