/*
 * Handler signature for reporting a changed parameter's name and its new value as object.
 */
namespace SyreLio.Tuner.CurrentPageModel.Model
{
    public delegate void ParameterChangedEventHandler(string ChangedParamName, object value);
}
