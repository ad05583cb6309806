/*
 * Base for output-compare models that turns property names into device parameter codes and
 * forwards validation state to a page model. The constructor uses reflection over the runtime type
 * to collect the names of public properties marked PropertyValidated, so the properties of derived
 * classes are included. Command codes are built from CommandsMapping with an offset chosen by the
 * output number. RaiseParameterChanged raises the property change before the parameter change.
 */
using System.Collections.Generic;
using SyreLio.Tuner.Model;
using System.Linq;
using SyreLio.Tuner.Model.Validation;
using System.ComponentModel.DataAnnotations;
using System;
using System.Reflection;


namespace SyreLio.ApplicationTools.Model.OutputCompare
{
    

    public class OutputCompareModelBase : ApplicationToolsBaseModel, IParametersPageModel
    {
        private IParametersPageModel _pageModel;
        private int _OCNumber;
        protected Dictionary<string, int> _commandIndex;
        private List<string> _ValidatedParamsNames = new List<string>();
        protected CommandsMapping _commandMappings = new CommandsMapping();
        private Dictionary<string, string> _invalidProperties = new Dictionary<string, string>();


        public OutputCompareModelBase(int num)
        {
           OCNumber = num;
           PageModel = null;

           // GetType returns the most derived type, so derived properties are scanned even though
           // this runs in the base constructor, before any derived constructor body.
           Type type = this.GetType();
           PropertyInfo[] properties = type.GetProperties();
           foreach (PropertyInfo prop in properties)
           {
               bool hasAttr = Attribute.IsDefined(prop, typeof(PropertyValidatedAttribute));

               if (hasAttr){
                   _ValidatedParamsNames.Add(prop.Name);
               }
           }
         
        }

        public string[] ValidatedParamsNames
        {
            // Returns a new array on each call, so callers cannot change the internal list.
            get { return _ValidatedParamsNames.ToArray(); }
        }

        public IParametersPageModel PageModel
        {
            get
            {
                return _pageModel;
            }
            set
            {
                _pageModel = value;
            }
        }

        public int OCNumber
        {
            get { return _OCNumber; }
            private set {
                _OCNumber = value;
                RaisePropertyChanged("OCNumber");
            }
        }

        public int OCCommandArrayOffset
        {
            get
            {
                // Output 1 uses offset 0, and every other number, including the -1 of the special
                // model, uses 20.
                if (OCNumber == 1)
                {
                    return 0;
                } else
                {

                    return 20;
                }
            }
        }


        protected void RaisePropertyChanged(string name)
        {
            OnPropertyChanged(name);
        }

        protected void RaiseParameterChanged(string name, object val)
        {
            OnPropertyChanged(name);
            // If the name has no mapping, the parameter change is raised with an empty code.
            string cmd = GetCommandString(name);
            OnParameterChanged(cmd, val);
        }


        internal void RaiseParameterChanged(string name, string cmd, object val)
        {
            OnPropertyChanged(name);
            OnParameterChanged(cmd, val);
        }


        public string GetCommandString(string name)
        {
            // Mode is shared by both outputs and is returned with no offset.
            if (name == "Mode")
            {
                return "ZI[8]";   
            }

            int indx = _commandMappings.GetCmdIndex(name);
            // Example: DeltaPosition has base index 3, giving "OC[23]" for output 2 and "OC[3]"
            // for output 1. An unknown name falls through to an empty string.
            if (indx>= 0) 
            {
                string cmd = _commandMappings.GetCommandString(name);
                return string.Format("{0}[{1}]",cmd,OCCommandArrayOffset + indx);
            }

            return string.Empty;
        }


        public bool HasInvalidParam
        {
            get { 
                // With no page model the flag reads as false and assignments are dropped.
                return PageModel != null? PageModel.HasInvalidParam : false;
            }

            set { 
                if (PageModel != null)
                {
                    PageModel.HasInvalidParam = value;
                }
            }
        }



        public int InvalidParamsCount()
        {
            return PageModel != null? PageModel.InvalidParamsCount() : 0;
        }

        public virtual Dictionary<string, string> InvalidProperties
        {
            get { return _invalidProperties; }
        }
    }
}
