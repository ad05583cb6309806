/*
 * Holds the state of an inputs-and-outputs page: a list of digital input models, a list of digital
 * output models, the currently selected logic levels and functional behaviors, and one
 * IOComboItemsModel. The constructor fills both lists and gives every entry a reference to that
 * same combo model, so all entries share one set of combo items. The property setters only store
 * values and raise no change notification. OnPropertyChanged must be called explicitly for a bound
 * view to refresh.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace SyreLio.Tuner.Model
{
    public class InputsAndOutputsPageModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing lists that the constructor fills. Assigning the public properties replaces the
        /// whole list.
        /// </summary>
        private List<DigitalInputModel> inputsModels;
        private List<DigitalOutputModel> outputsModels;

        public List<DigitalInputModel> InputsModels
        {
            get
            {
                return inputsModels;
            }
            set
            {
                inputsModels = value;
            }
        }

        public List<DigitalOutputModel> OutputsModels
        {
            get
            {
                return outputsModels;
            }
            set
            {
                outputsModels = value;
            }
        }

        
        /// <summary>
        /// Both logic-level selections start at the enum's zero value, because they have no
        /// initializer.
        /// </summary>
        private IOEnums.LogicLevel selectedInputLevel; 
        public IOEnums.LogicLevel SelectedInputLevel
        {
            get
            {
                return selectedInputLevel;
            }
            set
            {
                selectedInputLevel = value;
            }
        }

        
        private IOEnums.LogicLevel selectedOutputLevel; 
        public IOEnums.LogicLevel SelectedOutputLevel
        {
            get
            {
                return selectedOutputLevel;
            }
            set
            {
                selectedOutputLevel = value;
            }
        }


        /// <summary>
        /// The only selection with an explicit initial value, GeneralPurpose. The output behavior
        /// starts at its enum's zero value.
        /// </summary>
        private IOEnums.InputFunctionalBehavior selectedInputFunctionalBehavior = IOEnums.InputFunctionalBehavior.GeneralPurpose;
        public IOEnums.InputFunctionalBehavior SelectedInputFunctionalBehavior
        {
            get
            {
                return selectedInputFunctionalBehavior;
            }
            set
            {
                selectedInputFunctionalBehavior = value;
            }
        }

        
        private OutputFunctionalBehavior selectedOutputFunctionalBehavior; 
        public OutputFunctionalBehavior SelectedOutputFunctionalBehavior
        {
            get
            {
                return selectedOutputFunctionalBehavior;
            }
            set
            {
                selectedOutputFunctionalBehavior = value;
            }
        }

        /// <summary>
        /// Created once in the constructor and handed to every input and output model. Assigning a
        /// new instance later does not update the models already built.
        /// </summary>
        public IOComboItemsModel ComboItemsModel
        {
            get;
            set;
        }
        public bool IsFirst = true;
        /// <summary>
        /// The combo model must exist before the loops run, because each new entry copies its
        /// reference.
        /// </summary>
        public InputsAndOutputsPageModel()
        {
            this.InputsModels = new List<DigitalInputModel>();
            this.OutputsModels = new List<DigitalOutputModel>();
            this.ComboItemsModel = new IOComboItemsModel();
            // The bound is exclusive, so this creates inputs numbered 1 to 6.
            for (int i = 1; i < 7; i++)
            {
                this.InputsModels.Add(new DigitalInputModel { InputNumber = i, ComboItemsModel = this.ComboItemsModel });
            }
            // Adds inputs numbered 11 to 16, for 12 inputs in all, listed in this order.
            for (int i = 11; i < 17; i++)
            {
                this.InputsModels.Add(new DigitalInputModel { InputNumber = i, ComboItemsModel = this.ComboItemsModel });
            }
            // Creates outputs numbered 1 to 4.
            for (int i = 1; i < 5; i++)
            {
                this.OutputsModels.Add(new DigitalOutputModel { OutputNumber = i, ComboItemsModel = this.ComboItemsModel });
            }
            // Adds outputs numbered 14 to 16, for 7 outputs in all.
            for (int i = 14; i < 17; i++)
            {
                this.OutputsModels.Add(new DigitalOutputModel { OutputNumber = i, ComboItemsModel = this.ComboItemsModel });
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setters in this class do not call this method. Callers pass the property name, and
        /// nothing happens when no handler is attached.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
