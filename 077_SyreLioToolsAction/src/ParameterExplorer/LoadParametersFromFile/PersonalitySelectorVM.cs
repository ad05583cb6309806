/*
 * Holds a settable selected-personality string and has no other behaviour.
 */
namespace SyreLio.Tools.Action.ParameterExplorer.LoadParametersFromFile
{
    public class PersonalitySelectorVM
    {
        public PersonalitySelectorVM()
        {
        }

        public string SelectePersonality { get; set; }
    }
}
