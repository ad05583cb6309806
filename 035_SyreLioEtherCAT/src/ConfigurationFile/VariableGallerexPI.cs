/*
 * Describes one process-image variable and keeps its alias in step with its address. Until Alias
 * is assigned, every Index or SubIndex change resets the alias to a default built from direction,
 * index and subindex; after that, the assigned text is kept.
 */
using SyreLio.EtherCAT.Slave_XML;

namespace SyreLio.EtherCAT.ConfigurationFile
{
    public class VariableGallerexPI
    {
        private int _index;
        private int _subIndex;
        private string _alias;
        private bool _editAlias;

        public VariableGallerexPI()
        {
            VarOffset = 0;
            _alias = string.Empty;
            _editAlias = false;
        }

        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                SetDedaultAlias();
            }
        }

        public int SubIndex
        {
            get { return _subIndex; }
            set
            {
                _subIndex = value;
                SetDedaultAlias();
            }
        }

        public string DataType { get; set; }
        public string Name { get; set; }
        public string BitSize { get; set; }
        public string BitOfsset { get; set; }
        public int VarOffset { get; set; }

        public string Alias
        {
            get { return _alias; }
            set
            {
                _alias = value;
                _editAlias = true;
            }
        }

        public InOutputType InOutType { get; set; }

        private void SetDedaultAlias()
        {
            if(_editAlias)
                return;
            _alias = GetDefaultAlias();
        }

        public string GetDefaultAlias()
        {
            string name = EtherCATDriveXmlWrapper.ToStringHex(_index, 4) + "." + SubIndex;
            if (InOutType == InOutputType.Input)
                return "I" + name;
            return "O" + name;
        }
    }
}
