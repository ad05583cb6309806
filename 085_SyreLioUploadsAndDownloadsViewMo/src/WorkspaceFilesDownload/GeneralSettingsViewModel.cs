/*
 * Holds the four "displayed" flags of a GeneralSettingsModel, writes them under a General_Page
 * element when saving, reads them back when opening a configuration, and resets them on init.
 * After loading, each flag enables or disables the wizard page at a fixed index in
 * WFDViewModel.Pages. Changes to the model's dirty state are relayed through OnDirtyChanged while
 * the model stays attached.
 */
using System;
using System.Xml.Linq;
using SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload;
using SyreLio.UploadsAndDownloads.Model;
using Common.Logging;
using DraleLix.GMAS.MMCLibDotNET;
using DraleLix.Drive.EASComponents;

namespace SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload
{
    public class GeneralSettingsViewModel : WFDPageVMBase
    {
        /// <summary>
        /// Positions of the pages in the wizard's page list, which starts with this page.
        /// </summary>
        private new enum Pages
        {
            /// <summary>
            /// These values are used directly as indexes into WFDViewModel.Pages, so they must
            /// follow the real page order there.
            /// </summary>
            FIRMWARE_PAGE = 1,
            PARAMETERS_HANDLING_PAGE = 2,
            USER_PROGRAMS_PAGE = 3,
            GMAS_USER_FILES_PAGE = 4
        }

        /// <summary>
        /// General_Page xml element name
        /// </summary>
        private const string GENERAL_PAGE = "General_Page";

        /// <summary>
        /// if is displayed xml property name 
        /// </summary>
        private const string IF_DISPLAYED_PAGE = "displayed";

        /// <summary>
        /// Firmware xml element name
        /// </summary>
        private const string FIRMWARE = "Firmware";

        /// <summary>
        /// ParametersHandling xml element name
        /// </summary>
        private const string PARAMETERS_HANDLING = "Parameters_Handling";

        /// <summary>
        /// UserPrograms xml element name
        /// </summary>
        private const string USER_PROGRAMS = "User_Programs";

        /// <summary>
        /// GmasUserFiles xml element name
        /// </summary>
        private const string GMAS_USER_FILES = "G-MAS_User_Files";

        private GeneralSettingsModel _model = null;

        public GeneralSettingsModel Model
        {
            get
            {
                return _model;
            }
            set
            {
                // The equality check skips re-subscribing and a redundant notification when the
                // same model is assigned again.
                if (_model != value)
                {
                    if (null != _model)
                    {
                        // Detaching from the old model stops it from driving OnDirtyChanged after
                        // it is replaced.
                        _model.DirtyChanged -= new Action(OnDirtyChanged);
                    }
                    _model = value;
                    if (null != _model)
                    {
                        _model.DirtyChanged += new Action(OnDirtyChanged);
                    }
                    OnPropertyChanged("Model", true);
                }
            }
        }

        public GeneralSettingsViewModel()
        {
            // We allocate Model first in constructor because it may be serialized (saved)
            // even if no file was downloaded (an empty file has to be saved then).
            this.Model = new GeneralSettingsModel();
            base.Name = "GeneralSettings";
        }
        public override void SaveModelXML(XDocument doc)
        {
            try
            {
                //Write general settings page XML element
                if (null != this.Model && null != doc)
                {
                    // The result is General_Page with four children, each carrying one displayed
                    // attribute, e.g. Firmware displayed="true". If the root element is not found,
                    // Element returns null, the Add call throws, and the catch below leaves the
                    // document unchanged.
                    doc.Element(GetRootXMLXElementName()).Add(
                        new XElement(GENERAL_PAGE,
                            new XElement(FIRMWARE, new XAttribute(IF_DISPLAYED_PAGE, Model.IsFirmware)),
                            new XElement(PARAMETERS_HANDLING, new XAttribute(IF_DISPLAYED_PAGE, Model.IsParametersHandling)),
                            new XElement(USER_PROGRAMS, new XAttribute(IF_DISPLAYED_PAGE, Model.IsUserPrograms)),
                            new XElement(GMAS_USER_FILES, new XAttribute(IF_DISPLAYED_PAGE, Model.IsGmasUserFiles))));
                }
            }
            catch (Exception)
            {
            }
        }
        public override void OpenConfigurationXML(XElement rootXElement)
        {
            try
            {
                // Get General Settings  XML element
                XElement xmlGeneralSettings = rootXElement.Element(GENERAL_PAGE);
                 // If General_Page is absent, the flags keep their current values, and the page
                 // enabling below still runs from them.
                 if (null != xmlGeneralSettings && null != this.Model)
                {
                    // A missing child element or attribute throws NullReferenceException, and a
                    // non-boolean value throws FormatException. Either exception is caught, so
                    // flags assigned before the failing line keep their new values, later ones are
                    // unchanged, and the page enabling below is skipped.
                    this.Model.IsFirmware = Boolean.Parse(xmlGeneralSettings.Element(FIRMWARE).Attribute(IF_DISPLAYED_PAGE).Value);
                    this.Model.IsParametersHandling = Boolean.Parse(xmlGeneralSettings.Element(PARAMETERS_HANDLING).Attribute(IF_DISPLAYED_PAGE).Value);
                    this.Model.IsUserPrograms = Boolean.Parse(xmlGeneralSettings.Element(USER_PROGRAMS).Attribute(IF_DISPLAYED_PAGE).Value);
                    this.Model.IsGmasUserFiles = Boolean.Parse(xmlGeneralSettings.Element(GMAS_USER_FILES).Attribute(IF_DISPLAYED_PAGE).Value);
                }
                 // The page toggling runs outside the element check, so pages follow the model
                 // even when the file has no General_Page.
                 if (null != this.Model)
                 {
                     (WFDViewModel.Pages[(int)Pages.FIRMWARE_PAGE] as WFDPageVMBase).Enabled = this.Model.IsFirmware;
                     (WFDViewModel.Pages[(int)Pages.PARAMETERS_HANDLING_PAGE] as WFDPageVMBase).Enabled = this.Model.IsParametersHandling;
                     (WFDViewModel.Pages[(int)Pages.USER_PROGRAMS_PAGE] as WFDPageVMBase).Enabled = this.Model.IsUserPrograms;
                     (WFDViewModel.Pages[(int)Pages.GMAS_USER_FILES_PAGE] as WFDPageVMBase).Enabled = this.Model.IsGmasUserFiles;
                 }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Each flag is set to !onClear. The default call makes all four true, so every page is
        /// shown, and onClear = true makes all four false.
        /// </summary>
        public override void WFDViewModel_Init(bool onClear = false)
        {
            if (null != Model)
            {
                this.Model.IsFirmware = !onClear;
                this.Model.IsGmasUserFiles = !onClear;
                this.Model.IsParametersHandling = !onClear;
                this.Model.IsUserPrograms = !onClear;
            }
        }
    }
}
