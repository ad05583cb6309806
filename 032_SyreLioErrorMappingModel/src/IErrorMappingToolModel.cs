using SyreLio.Target.Model;

namespace SyreLio.ErrorMapping.Model
{
    /// <summary>
    /// What the error mapping tool works on: the mapping model, the selected controller and
    /// whether that is a drive.
    /// </summary>
    public interface IErrorMappingToolModel
    {
        ErrorMappingModel Model { get; set; }
        TargetModel SelectedTarget { get; set; }
        bool IsDrive { get; set; }
    }
}
