/*
 * Holds one init command's transitions, comment, and either data or a data length, and writes it
 * to or reads it from an XML "InitCmd" element. Setters raise PropertyChanged so bound views
 * refresh, then call virtual validation hooks that return true here and that subclasses can
 * override. The Transitions collection is observed: replacing it or changing its contents raises
 * TransitionsCollectionChanged and revalidates. FromXml and FromXmlList pick Data or DataLength by
 * whether a Data child exists, and Dispose detaches the collection handler.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;

namespace SyreLio.EtherCAT.ConfigurationFile
{
	[System.Diagnostics.DebuggerDisplay("Comment={Comment}")]
	public class InitCmdBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised with the collection's own NotifyCollectionChangedEventArgs, typed as plain
        /// EventArgs, so subscribers must cast it to see which items changed.
        /// </summary>
        public event EventHandler TransitionsCollectionChanged;
        public void InvokeTransitionsCollectionChanged(EventArgs args)
        {
            if (TransitionsCollectionChanged != null)
            {
                TransitionsCollectionChanged(this, args);
            }
        }

        private ObservableCollection<string> _transitions;
        public ObservableCollection<string> Transitions
        {
            get { return _transitions; }
            // The old collection is unsubscribed before the swap so it stops raising events on
            // this object; null is accepted and simply leaves nothing subscribed.
            set
            {
                if (_transitions != null)
                {
                    _transitions.CollectionChanged -= _transitions_CollectionChanged;
                }
                _transitions = value;
                if (_transitions != null)
                {
                    _transitions.CollectionChanged += _transitions_CollectionChanged;
                }
                OnPropertyChanged("Transitions");
                // Validation runs after the change notification, so a subclass hook sees the new
                // list.
                IsValidTransitions(true);
            }
        }

        private string transitionsListBackground;
        public string TransitionsListBackground
        {
            get { return transitionsListBackground; }
            set
            {
                transitionsListBackground = value;
                OnPropertyChanged("TransitionsListBackground");
            }
        }

        /// <summary>
        /// Every add, remove, replace or clear on the current list passes through here, forwarding
        /// the event and then revalidating.
        /// </summary>
        void _transitions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InvokeTransitionsCollectionChanged(e);
            IsValidTransitions(true);
        }

        private string _comment;
        public string Comment
        {
            get { return _comment; }
            set
            {
                _comment = value;
                OnPropertyChanged("Comment");
                // As with Data, the validation hook runs after notification; the base hook does
                // nothing and returns true.
                IsValidComment(true);
            }
        }

        private string commentBackground;
        public string CommentBackground
        {
            get { return commentBackground; }
            set
            {
                commentBackground = value;
                OnPropertyChanged("CommentBackground");
            }
        }

        private string _data;
        public string Data
        {
            get { return _data; }
            set
            {
                _data = value;
                OnPropertyChanged("Data");
                IsValidData(true);
            }
        }

        private string _dataBackground;
        public string DataBackground
        {
            get { return _dataBackground; }
            set
            {
                _dataBackground = value;
                OnPropertyChanged("DataBackground");
            }
        }

        private string _dataToolTip;
        public string DataToolTip
        {
            get { return _dataToolTip; }
            set
            {
                _dataToolTip = value;
                OnPropertyChanged("DataToolTip");
            }
        }

        /// <summary>
        /// These auto-properties raise no PropertyChanged, so bindings do not see changes to
        /// DataLength, DataExists or Enable made after binding.
        /// </summary>
        public string DataLength { get; set; }

		public bool DataExists { get; set; }

		public bool Enable { get; set; }

        private bool _active;
        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }

        private bool _isCheckEnabled;
        public bool IsCheckEnabled
        {
            get { return _isCheckEnabled; }
            set
            {
                _isCheckEnabled = value;
                OnPropertyChanged("IsCheckEnabled");
            }
        }


        /// <summary>
        /// Public fields holding colour text, either ARGB hex or a named colour; being fields,
        /// changing them raises no notification.
        /// </summary>
        public string colorbrush = "#FFFDFAB7";
        public string colorWhite = "White";
        public string colorBackground = "#F2F2F2";

        #region CTOR
        public InitCmdBase()
		{
			// Assigned through the property rather than the field so the collection-changed
			// handler gets attached and validation runs.
			Transitions = new ObservableCollection<string>();
			Enable = true;
            Active = true;
		}
		#endregion

        #region Property
        

        /// <summary>
        /// Every hook in this region returns true in the base class; setters call them with true
        /// and ignore the result.
        /// </summary>
        public virtual bool SetIsValidParameter()
        {
            return true;
        }
        public virtual bool IsValidSubIndex(bool val)
        {
            return true;
        }

        public virtual bool IsValidIndex(bool val)
        {
            return true;
        }

        public virtual bool IsValidData(bool val)
        {
            return true;
        }

        public virtual bool IsValidComment(bool val)
        {
            return true;
        }

        public virtual bool IsValidTransitions(bool val)
        {
            return true;
        }

        public virtual void SetValueIsEnabled()
        {
        }
        #endregion


        /// <summary>
        /// The class declaration lists only INotifyPropertyChanged, so a using block will not call
        /// this; callers must invoke it to release the handler on the transitions list.
        /// </summary>
        public void Dispose()
        {
            if (_transitions != null)
            {
                _transitions.CollectionChanged -= _transitions_CollectionChanged;
            }
        }

        /// <summary>
        /// Joins the transitions with commas and no spaces, for example ["PS","SO"] gives "PS,SO";
        /// an empty list gives an empty string.
        /// </summary>
        public string GetTransitionsString()
        {
            string result = string.Empty;
            for (int i = 0; i < _transitions.Count; i++)
            {
                result += _transitions[i];
                if (i != _transitions.Count - 1)
                {
                    result += ",";
                }
            }

            return result;
        }

        #region Xml

        /// <summary>
        /// The created element is returned but not appended anywhere, so the caller must attach it;
        /// transitions are written one element each, in list order.
        /// </summary>
        public virtual System.Xml.XmlNode ToXml(SyreLio.Core.XML.XmlDocumentWrapperEx xmlWrapper, System.Xml.XmlNode xmlNode)
        {
            System.Xml.XmlNode xmlNodeInitCmd = xmlWrapper.CreateNode(System.Xml.XmlNodeType.Element, "InitCmd", null);

            foreach (string trans in Transitions)
            {
                xmlWrapper.AppendNode(xmlNodeInitCmd, "Transition", trans);
            }

            xmlWrapper.AppendNode(xmlNodeInitCmd, "Comment", Comment);

            // Exactly one of Data or DataLength is written, chosen by DataExists, mirroring how
            // FromXml reads it back.
            if (DataExists)
            {
                xmlWrapper.AppendNode(xmlNodeInitCmd, "Data", Data);
            }
            else
            {
                xmlWrapper.AppendNode(xmlNodeInitCmd, "DataLength", DataLength);
            }

            // Retries is always written as 3 and is not read back by FromXml.
            xmlWrapper.AppendNode(xmlNodeInitCmd, "Retries", 3);

            return xmlNodeInitCmd;
        }


        public virtual void FromXml(System.Xml.XmlNode xmlNodeInitCmd)
        {
            System.Xml.XmlNodeList transitionList = xmlNodeInitCmd.SelectNodes("Transition");
            // Replacing the collection through the property drops any earlier transitions, moves
            // the subscription to the new list and revalidates.
            Transitions = new ObservableCollection<string>();
            if (transitionList != null)
            {
                foreach (System.Xml.XmlNode transitionNode in transitionList)
                {
                    Transitions.Add(transitionNode.InnerText);
                }
            }

            Comment = SyreLio.Core.XML.XmlUtils.GetNodeValue(xmlNodeInitCmd, "Comment");
            // Unwraps comment text that arrived still wrapped as CDATA: for "<![CDATA[Init]]>"
            // splitting on '[' and ']' gives "<!", "CDATA", "Init", "", ">", so index 2 is "Init".
            if(Comment.Contains(@"[CDATA["))
            {
                char[] dividers = { '[', ']' };
                string[] comments = Comment.Split(dividers);
                Comment = comments[2];
            }
            
            System.Xml.XmlNode dataNode = xmlNodeInitCmd.SelectSingleNode("Data");
            // Only the presence of a Data node decides DataExists; an empty Data element still
            // counts as data, and DataLength is then left unchanged.
            if (dataNode != null)
            {
                Data = SyreLio.Core.XML.XmlUtils.GetNodeValue(xmlNodeInitCmd, "Data");
                DataExists = true;
            }
            else
            {
                DataLength = SyreLio.Core.XML.XmlUtils.GetNodeValue(xmlNodeInitCmd, "DataLength");
                DataExists = false;
            }
        }

        /// <summary>
        /// Reads the same fields as FromXml but keeps the comment text as returned, without the
        /// CDATA unwrapping step.
        /// </summary>
        public virtual void FromXmlList(InitCmdListXMLWrapper xmlWrapper, System.Xml.XmlNode xmlNodeInitCmd)
        {
            System.Xml.XmlNodeList transitionList = xmlNodeInitCmd.SelectNodes("Transition");
            Transitions = new ObservableCollection<string>();
            if (transitionList != null)
            {
                foreach (System.Xml.XmlNode transitionNode in transitionList)
                {
                    Transitions.Add(transitionNode.InnerText);
                }
            }

            Comment = SyreLio.Core.XML.XmlUtils.GetNodeValue(xmlNodeInitCmd, "Comment");

            System.Xml.XmlNode dataNode = xmlNodeInitCmd.SelectSingleNode("Data");
            if (dataNode != null)
            {
                Data = SyreLio.Core.XML.XmlUtils.GetNodeValue(xmlNodeInitCmd, "Data");
                DataExists = true;
            }
            else
            {
                DataLength = SyreLio.Core.XML.XmlUtils.GetNodeValue(xmlNodeInitCmd, "DataLength");
                DataExists = false;
            }
        }


        #endregion


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Callers pass literal property names, so renaming a property means updating its string
        /// here too or bindings stop refreshing.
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
