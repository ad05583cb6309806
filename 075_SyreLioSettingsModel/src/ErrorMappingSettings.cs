
/*
 * Empty settings category that only passes "ErrorMapping" to CategoryItem.
 */
namespace SyreLio.Settings.Model
{
    public class ErrorMappingSettings : CategoryItem
    {
     public ErrorMappingSettings()
            : base("ErrorMapping")
        {

        }
    }
}
