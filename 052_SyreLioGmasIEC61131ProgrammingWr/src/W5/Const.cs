using System;

namespace SyreLio.GmasIEC61131Programming.Wrappers.W5 {
  /// <summary>
  /// Codes shared with the native editors. The values must match the native side, and some are
  /// repeated in WinAPI.Const.
  /// </summary>
  public class Const {
  /********************************************************************/
  /*			 G E N E R A L				    */
  /********************************************************************/
  /*********** I . N O T I F I C A T I O N	  *************************/
	// Notification E d i t
	public const int W5EDITN_DBLCLK		                = (1);	// double Clic sur l'editeur
	/// <summary>
	/// Notification codes run from 1 to 40 with no gaps; codes 1, 2, 3, 23 and 24 are repeated in
	/// WinAPI.Const and must stay equal.
	/// </summary>
	public const int W5EDITN_RCLICK		                = (2);	// Right Clic sur l'editeur
	public const int W5EDITN_SELCHANGE	              = (3);	// selection change
	public const int W5EDITN_EDITPROPS	              = (4);	// call properties
	public const int W5EDITN_SETVARFIRSTCHAR          = (5);
	public const int W5EDITN_SETVAR		                = (6);	// Setvar selection
	public const int W5EDITN_SETFB		                = (7);	// Setfb selection
	public const int W5EDITN_GETFOCUS	                = (8);	// get Focus
	public const int W5EDITN_COMPLETION	              = (9);	// Completion 
	public const int W5EDITN_ADDITEM	                = (10);	// add an item
	public const int W5EDITN_REMOVEITEM	              = (11);	// remove item
	public const int W5EDITN_MODIFYITEM	              = (12);	// modify item
	public const int W5EDITN_LINKTO		                = (13);	// called when someone wants to create a link
	public const int W5EDITN_BEGINDRAG	              = (14);	// start dragging
	public const int W5EDITN_INITARRAYVAR             = (15);	// arrayvar declaration
	public const int W5EDITN_HEADERSIZECHANGED        = (16);	// change header size
	public const int W5EDITN_HEADERSELCHANGED         = (17);	// change header selection
	public const int W5EDITN_HEADERDBLCLK	            = (18); // double clic on header
	public const int W5EDITN_LISBLOCKCHANGED	        = (19); // listable is changed
  public const int W5EDITN_MODIFIED                 = (20); // content is modified / syberscroll
  public const int W5EDITN_VSCROLL                  = (21); // vertical scroll
  public const int W5EDITN_HSCROLL                  = (22); // horizontal scroll
  public const int W5EDITN_CHAR                     = (23); // Char Event (only ST now)
  public const int W5EDITN_KEYDOWN                  = (24); // KeyDown Event (only ST now)
  public const int W5EDITN_RCLICKGRID               = (25); // called when Variables Editor (Dico) right clicked in grid
  public const int W5EDITN_RCLICKLIST               = (26); // called when Variables Editor (Dico) right clicked in list
  public const int W5EDITN_UDFBTOUPDATE             = (27); // called when UDFB with local definition was force rebuilded
  public const int W5EDITN_LISTKEYWORD              = (28); // called to list keywords
  public const int W5EDITN_OPENUDFB                 = (29); // called when a "double-click action" occured on UDFB
  // W5EDITN_SFCOPEN* could be pushed by SFC only
  public const int W5EDITN_SFCOPENDEFAULT           = (30); // call when user click on "Default" tabs in LV2
  /// <summary>
  /// Codes 30 to 34 are in the same order as the LV2 priority tabs.
  /// </summary>
  public const int W5EDITN_SFCOPENNOTES             = (31); // call when user click on "Notes" tabs in LV2
  public const int W5EDITN_SFCOPENP1                = (32); // call when user click on "Priority 1" tabs in LV2
  public const int W5EDITN_SFCOPENN                 = (33); // call when user click on "Priority N" tabs in LV2
  public const int W5EDITN_SFCOPENP0                = (34); // call when user click on "Priority 0" tabs in LV2
  public const int W5EDITN_PROPCHANGED              = (35); // call when Zoom levels is changed
  public const int W5EDITN_RCLICKSYMBOL             = (36); // call when Right clicked on FB Symbol rectangle
  public const int W5EDITN_RCLICKFB                 = (37); // call when Right clicked on FB
  public const int W5EDITN_COLCHANGE                = (38); // call by TL_COLUMN
  public const int W5EDITN_DROP                     = (39); // call by TL_EDIT, when somthing is "dropped" on HEADER or Window
  public const int W5EDITN_ARRANGECOL               = (40);

  // for message W5EDITN_INITARRAYVAR
  public const int INFO_NAME          = (0);
  /// <summary>
  /// Indices into the info array of W5EDITN_INITARRAYVAR; MAX_TOOLTIPINFOS, which is 9, is the
  /// count of indices 0 to 8.
  /// </summary>
  public const int INFO_TYPE          = (1);
  public const int INFO_DIM           = (2);
  public const int INFO_ATTRIB        = (3);
  public const int INFO_PROPS         = (4);
  public const int INFO_SYB           = (5);
  public const int INFO_INITVALUE     = (6);
  public const int INFO_TAG           = (7);
  public const int INFO_DESC          = (8);
	public const int MAX_TOOLTIPINFOS	  =	(9);

/*************** II . O P E R A T I O N *****************/
	// zoom
	public const int W5ZOOM_IN		=1;		// zoom in
	/// <summary>
	/// Zoom codes are signed: -1 zooms out, 1 zooms in and 0 zooms to a given level.
	/// </summary>
	public const int W5ZOOM_OUT		=-1;	// zoom out
	public const int W5ZOOM_AT		=0;		// zoom to
	public const int W5ZOOM_FIT		=2;		// zoom to fit window size
	public const int W5ZOOM_FITSEL	=3;		// capture selection
	
	// find/remplace
	public const int W5FIND_WHOLEWORD	=0x00000001;
	/// <summary>
	/// Search option bit flags, combined with OR; for example WHOLEWORD|MATCHCASE gives 0x101.
	/// </summary>
	public const int W5REPLACE_ALL		=0x00000002;
	public const int W5ASSIGNATION		=0x00000004;
	public const int W5DONTLOOP			=0x00000008;
	public const int W5NEXTITEM			=0x00000010;
	public const int W5PREVITEM			=0x00000020;
	public const int W5FOCUS			=0x00000040;
	public const int W5ANYWHERE			=0x00000080;
	public const int W5FIND_MATCHCASE	=0x00000100;

	// find
	public const int W5FIND_NEXT			=1;
    /// <summary>
    /// Search action codes; FIRST is 17, which is 16|1, so it also has the NEXT bit set.
    /// </summary>
    public const int W5FIND_REPLACEANDNEXT	=2;
    public const int W5FIND_REPLACEALL		=4;	// flag for replace all
	public const int W5FIND_ACTIVESTEP		=8;
	public const int W5FIND_FIRST			=17;

	/// <summary>
	/// Result codes: 1 means found and 2 means replaced.
	/// </summary>
	public const int W5RESULT_FIND		=1;
	public const int W5RESULT_REPLACED	=2;
	
	// used in "GetVariableUsage()" & "GetSelectedVariableUsage()"
	public const uint TLFILTER_SHOWSTRUCT = 0x00000001; // (vars of type structure, return vars of type structure ; vars of type ARRAY of structure, return element of array
	/// <summary>
	/// Has the same value as TLFILTER_HIDESTRUCT in EditTL, but the two constants are separate.
	/// </summary>
	public const uint TLFILTER_HIDESTRUCT = 0x00000002; // (vars of type structure, return element of structure ! vars of type ARRAY of structure, return element of array
  /********************************************************************/
  /*		  S P E C I F I C    E D I T O R S  			    */
  /********************************************************************/
  /*********** I . C R E A T I O N   E V E N T S **********************/
    // used by TL_CONTENT
    public const int W5CONTENT_PROGRAM			=1;		// program content
    /// <summary>
    /// Content kinds from 1 to 6; 0 is not used.
    /// </summary>
    public const int W5CONTENT_LOCALDEFINE		=2;		// FB local definition
    public const int W5CONTENT_COMMONDEFINE		=3;		// FB common definition
    public const int W5CONTENT_GLOBALDEFINE		=4;		// project global definition
    public const int W5CONTENT_QUALIFIER			=5;	 	// project globalqualifier definition
    public const int W5CONTENT_LIBDEFINE			=6;		// FB in library definition
    
    // contents wrapping format
    public const int WRAPTYPE_CSV =0;
    /// <summary>
    /// Wrapping format codes, from 0 to 3.
    /// </summary>
    public const int WRAPTYPE_C   =1;		// #defines only
    public const int WRAPTYPE_CS  =2;		// C/CS file export format not supported
    public const int WRAPTYPE_XML =3;		// CS/XML specif.


  /********************************************************************/
  /*		  S P E C I F I C    E D I T O R S  			    */
  /********************************************************************/
  /*********** I . A U T O  E D I T I O N     N O T I F I C A T I O N *****/
  public const int AUTOEDIT_DEFAULT		  =	0;
  /// <summary>
  /// Auto-edit bit flags in powers of two, so they can be combined.
  /// </summary>
  public const int AUTOEDIT_SETVAR		  =	1;
  public const int AUTOEDIT_SETFB			  =	2;
  public const int AUTOEDIT_EDITPROPS		=	4;
  public const int AUTOEDIT_INITARRAYVAR =	8;
  public const int AUTOEDIT_KEYWORD		  =	16;
  public const int AUTOEDIT_GRAPROPS		=	32;

  /// <summary>
  /// ALL sets every bit below the sign bit, which keeps the value a positive int.
  /// </summary>
  public const int AUTOEDIT_ALL			    =	(0x7FFFFFFF);

/*********** II . PROPERTIES *************************************/
// ------------------------------------------------ SFC PROPERTIES -----------
  public const int SFC_NOFIFLVL2 = 0x00000001; // se remet en non FIFO LVL2 apres l'avoir ouvert (ne change pas la propriété)
  
  /// <summary>
  /// Breakpoint kinds are single values from 0 to 4, not flags.
  /// </summary>
  public const int BKP_NONE         =0;		// No BKP
  public const int BKP_BREAKACTIVE  =1;		// Break when becomes active
  public const int BKP_BREAKINACTIVE=2;		// Break when becomes inactive
  public const int BKP_TRACEACTIVE  =3;		// Trace when becomes active
  public const int BKP_TRACEINACTIVE=4;		// Trace when becomes inactive


  /********************************************************************/
  /*			 G E N E R A L				    */
  /********************************************************************/
  /*********** I . T Y P E		  *************************/
  public const int W5TYPE_NONE			=0;

  // general
   public const int W5TYPE_NETWORK								=1;	// network
   /// <summary>
   /// Item type codes run from 1 to 65 with no gaps, and the native editors report them.
   /// </summary>
   public const int W5TYPE_COIL									=2;	// coil
   public const int W5TYPE_COIL_I								=3;	// !coil when FBD
   public const int W5TYPE_COIL_R								=4;	// coil Reset
   public const int W5TYPE_COIL_S								=5;	// coil Set
   public const int W5TYPE_COIL_P								=6;	// coil Rising
   public const int W5TYPE_COIL_N								=7;	// coil falling
   public const int W5TYPE_COMMENT								=8;	// commentaire
   public const int W5TYPE_CONTACT								=9;	// contact
   public const int W5TYPE_CONTACT_I						=10;	// !contact when FBD
   public const int W5TYPE_CONTACT_P						=11;	// contact rising
   public const int W5TYPE_CONTACT_N						=12;	// contact falling
   public const int W5TYPE_CONTACT_IP						=13;	// contact rising inversed
   public const int W5TYPE_CONTACT_IN						=14;	// contact falling inversed
   public const int W5TYPE_CORNER							=15;	// corner
   public const int W5TYPE_JUMP								  =16;	// jump to label
   public const int W5TYPE_RETURN							=17;	// return
   public const int W5TYPE_LABEL							  =18;	// label
   public const int W5TYPE_OR								    =19;	// or
   public const int W5TYPE_POWERL							=20;	// left power rail
   public const int W5TYPE_POWERR							=21;	// right power rail
   public const int W5TYPE_VARIABLE							=22;	// variable
   public const int W5TYPE_BLOCK							  =23;	// functions block
   public const int W5TYPE_BLOCK_IN						  =24;	// 	!functions block when FBD single ended
   public const int W5TYPE_BLOCK_INI						=25;	// 	!functions block when FBD with I/N on inputs
   public const int W5TYPE_BLOCK_OUT						=26;	// 	!functions block when FBD single ended with rising on outputs
   public const int W5TYPE_BLOCK_OUTI						=27;	// 	!functions block when FBD with I/N on outputs
   public const int W5TYPE_LINE							    =28;	// Line Break
   public const int W5TYPE_STEP							    =29;	// Step
   public const int W5TYPE_MACRO							  =30;	// Macro/
   public const int W5TYPE_TRANS							  =31;	// Transition

  /*********** II . MONITOR		  *************************/
   public const int W5TYPE_PROJECT						=32;	// current project
   public const int W5TYPE_SECTIONPRG					=33;	// section program
   public const int W5TYPE_PRG							    =34;	// program
   public const int W5TYPE_FOLDER						  =35;	// program folder
   public const int W5TYPE_SECTIONFIELDBUS				=36;	// section fieldbus
   public const int W5TYPE_SECTIONPROFILES				=37;	// section profiles
   public const int W5TYPE_SECTIONIOS					=38;	// section I/O
   public const int W5TYPE_SECTIONGLOBALDEFINE			=39;	// section global definition
   public const int W5TYPE_SECTIONVARS					=40;	// section variables
   public const int W5TYPE_SECTIONGRA					=41;	// section graphic
   public const int W5TYPE_SECTIONRCP					=42;	// section recipe
   public const int W5TYPE_SECTIONSPY					=43;	// section spyer
   public const int W5TYPE_SECTIONCURVE					=44;	// section curve
   public const int W5TYPE_SECTIONSTRINGTABLE			=45;	// section stringtable
   public const int W5TYPE_SECTIONSIGNAL				=46;	// section signal
   public const int W5TYPE_FILE							=47;	// file on disk
   public const int W5TYPE_CONSTANT						=48;	// PLC define constant
   public const int W5TYPE_SUBPRG						=49;	// Sub program
   public const int W5TYPE_KEYWORD						=50;	// Keyword
   public const int W5TYPE_UDFB							=51;	// User defined function block
   public const int W5TYPE_EXTERN						=52;	// extern definition
   public const int W5TYPE_SECTIONBINDING				=53;	// section binding
   public const int W5TYPE_SECTIONHMI					=54;  // section HMI
   public const int W5TYPE_SECTIONHMISTRING				=55;	// section HMI strings
   public const int W5TYPE_SECTIONHMIBMP				=56;
   public const int W5TYPE_SECTIONHMIFONT				=57;
   public const int W5TYPE_SECTIONHMISCREEN				=58;
   public const int W5TYPE_SCREEN						    =59;	// section HMI screen
   public const int W5TYPE_SECTIONTYPES					=60;	// section types
   public const int W5TYPE_SCREENMASK					  =61;	// section screen mask
   public const int W5TYPE_SECTIONIEC850				  =62;	// section IEC850 Configuration
   public const int W5TYPE_TOOLSMENU					  =63; 	// section for ectended menus
   public const int W5TYPE_ISTEP					      =64;	// Initial Step
   public const int W5TYPE_GHOSTPROJECT					=65;	// Ghost project
  }
}
