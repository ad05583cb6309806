namespace SyreLio.GmasIEC61131Programming.Model.Options
{
    #region using directives

    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    using SyreLio.GmasIEC61131Programming.Helper.Tools;
    using SyreLio.GmasIEC61131Programming.Wrappers.K5;
    using SyreLio.Settings.Model;

    #endregion using directives

    /// <summary>
    /// :::en
    /// Define properties, supported by GDI settings tool, its default values and settings saving/loading functionality.
    /// :::ja
    /// GDI設定ツールサポートのプロパティ、既定値および設定保存/読み込み機能の定義
    /// :::
    /// </summary>
    public class GdiOptions
    {
        /// <summary>
        /// The three file paths are resolved once, when the type is first used. They can be
        /// replaced later through the setters.
        /// </summary>
        static GdiOptions()
        {
            GdiOptionsFilePath = FileHelper.GdiOptionsFile();
            GuiOptionsFilePath = FileHelper.GuiOptionsFile();
            PrefixOptionsFilePath = FileHelper.PrefixOptionsFile();
        }

        #region Public properties

        /// <summary>
        /// :::en
        /// Get/set GDI options file path
        /// :::ja
        /// GDIオプションファイルパスの取得/設定
        /// :::
        /// </summary>
        public static string GdiOptionsFilePath { get; set; }

        /// <summary>
        /// :::en
        /// Get/set GUI options file path
        /// :::ja
        /// GUIオプションファイルパスの取得/設定
        /// :::
        /// </summary>
        public static string GuiOptionsFilePath { get; set; }

        /// <summary>
        /// :::en
        /// Get/set prefix options file path
        /// :::ja
        /// プレフィックスオプションファイルパスの取得/設定
        /// :::
        /// </summary>
        public static string PrefixOptionsFilePath { get; set; }

        /// <summary>
        /// :::en
        /// Get/set GDI parameters, loaded from the options file
        /// :::ja
        /// オプションファイルからロードされたGDIパラメータの取得/設定
        /// :::
        /// </summary>
        public static GdiParameters GdiParameters { get; set; }

        /// <summary>
        /// :::en
        /// Get/set GUI parameters, loaded from the options file
        /// :::ja
        /// オプションファイルからロードされたGUIパラメータの取得/設定
        /// :::
        /// </summary>
        public static GdiParameters GuiParameters { get; set; }

        /// <summary>
        /// :::en
        /// Get/set prefix parameters, loaded from the options file
        /// :::ja
        /// オプションファイルからロードされたプレフィックスの取得/設定
        /// :::
        /// </summary>
        public static GdiParameters PrefixParameters { get; set; }

        /// <summary>
        /// :::en
        /// Get tooltip object of the Edit mode.
        /// :::ja
        /// 編集モードのツールヒントオブジェクトの取得
        /// :::
        /// </summary>
        public static TooltipGdiParameter TooltipEdit
        {
            // If this parameter is missing, it is created with value "0" and saved, so a first
            // read writes to the options file.
            get { return GetTooltipValue("Settings", "TooltipEdit"); }
        }

        /// <summary>
        /// :::en
        /// Get tooltip object of the Debug mode
        /// :::ja
        /// デバグモードのツールヒントオブジェクト取得
        /// :::
        /// </summary>
        public static TooltipGdiParameter TooltipDebug
        {
            get { return GetTooltipValue("Settings", "TooltipDebug"); }
        }

        /// <summary>
        /// :::en
        /// Get/set a flag indicating whether a prompt asking confirmation of the prescribed action will appear after sending code to the device
        /// :::ja
        /// デバイスへのコード送信後に指定アクションの確認要求フラグ（プロンプト）が表示されるかを取得/設定
        /// :::
        /// </summary>
        public static bool PromptBeforeRunning
        {
            // All DisplayOptions values are stored in GuiParameters. GuiParameters must be loaded
            // before first use, because the accessors dereference it.
            get { return GetBooleanValue("DisplayOptions", "PromptBeforeRunning", false, GuiParameters); }

            set { SetBooleanValue("DisplayOptions", "PromptBeforeRunning", value, GuiParameters); }
        }

        /// <summary>
        /// :::en
        /// Get/set a flag indicating whether a grid appear in the POU's diagram
        /// :::ja
        /// POU図の中にグリッドが表示されるかのフラグの取得/設定
        /// :::
        /// </summary>
        public static bool ShowGrid
        {
            get { return GetBooleanValue("DisplayOptions", "ShowGrid", true, GuiParameters); }

            set { SetBooleanValue("DisplayOptions", "ShowGrid", value, GuiParameters); }
        }

        /// <summary>
        /// :::en
        /// Get/set a flag indicating whether the variable editor appear on the bottom of POU editor
        /// :::ja
        /// POUエディターの下部に変数エディターが表示されるか示すフラグの取得/設定
        /// :::
        /// </summary>
        public static bool ShowVarsEditor
        {
            get { return GetBooleanValue("DisplayOptions", "ShowVarsEditor", true, GuiParameters); }

            set { SetBooleanValue("DisplayOptions", "ShowVarsEditor", value, GuiParameters); }
        }

        /// <summary>
        /// :::en
        /// Get/set a flag indicating whether the POU is located in the tree
        /// :::ja
        /// ツリー内でPOUを検索するかを示すフラグの取得/設定
        /// :::
        /// </summary>
        public static bool FindPouInTheTree
        {
            get { return GetBooleanValue("DisplayOptions", "FindPouInTheTree", true, GuiParameters); }

            set { SetBooleanValue("DisplayOptions", "FindPouInTheTree", value, GuiParameters); }
        }

        /// <summary>
        /// :::en
        /// Get/set last path used to save/load the project.
        /// :::ja
        /// プロジェクトを保存/復元するために最後に使用されたパスの取得/設定
        /// :::
        /// </summary>
        public static string LastFilePath
        {
            get
            {
                // The default path is built under the user's Documents folder. Reading it when
                // missing also writes it back and saves.
                return GetStringValue(
                    "DisplayOptions",
                    "LastFilePath",
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                    + @"\Gallerex Application Studio\IEC61131 Projects\Project.xml",
                    GuiParameters);
            }

            set { SetStringValue("DisplayOptions", "LastFilePath", value, GuiParameters); }
        }

        /// <summary>
        /// :::en
        /// Get/set a flag indicating whether the message box appear each time the device doesn't have reserved memory.
        /// :::ja
        /// デバイスにbed貯蔵域合わせがない都度、メッセージボックスが現れるか示すフラグの取得/設定
        /// :::
        /// </summary>
        public static bool EnhancedRuntimeWarning
        {
            get { return GetBooleanValue("DisplayOptions", "EnhancedRuntimeWarning", true, GuiParameters); }

            set { SetBooleanValue("DisplayOptions", "EnhancedRuntimeWarning", value, GuiParameters); }
        }

        /// <summary>
        /// :::en
        /// Get/set variable appearance in the variable grid
        /// :::ja
        /// 変数グリッドの変数外観の取得/設定
        /// :::
        /// </summary>
        public static uint GdiStyle
        {
            get
            {
                // SETTINGS values live in GdiParameters and are stored as numeric text.
                return GetUIntValue(
                    "SETTINGS", "GDISTYLE", 1, GdiParameters);
            }

            set { SetUIntValue("SETTINGS", "GDISTYLE", value, GdiParameters); }
        }

        /// <summary>
        /// :::en
        /// Get/set rename variable flag in the file system (ST, variable file)
        /// :::ja
        /// ファイルシステム内の変数の名前変更フラグの取得/設定（ST、変数ファイル）
        /// :::
        /// </summary>
        public static bool RenameVarInFiles
        {
            // Only the stored value 1 counts as true; any other number, including 2, reads as
            // false.
            get { return GetUIntValue("SETTINGS", "RENAMEVARINFILES", 1, GdiParameters) == 1; }

            set { SetUIntValue("SETTINGS", "RENAMEVARINFILES", value ? 1U : 0U, GdiParameters); }
        }

        /// <summary>
        /// :::en
        /// Get/set display line number flag in the ST editor
        /// :::ja
        /// ST編集内の表示行番号フラグの取得/設定
        /// :::
        /// </summary>
        public static bool ShowLineNumbersInST
        {
            get { return GetUIntValue("SETTINGS", "SHOWSTLINE", 1, GdiParameters) == 1; }

            set { SetUIntValue("SETTINGS", "SHOWSTLINE", value ? 1U : 0U, GdiParameters); }
        }

        /// <summary>
        /// :::en
        /// Get/set auto declare instance in the ST editor
        /// :::ja
        /// ST編集内のインスタンスの自動宣言の取得/設定
        /// :::
        /// </summary>
        public static bool AutoDeclareInstance
        {
            get { return GetUIntValue("SETTINGS", "AUTODECLAREINST", 1, GdiParameters) == 1; }

            set { SetUIntValue("SETTINGS", "AUTODECLAREINST", value ? 1U : 0U, GdiParameters); }
        }

        /// <summary>
        /// :::en
        /// Gets/sets show instance declaration prompt flag
        /// :::ja
        /// インスタンス宣言プロンプトフラグの取得/ゲット
        /// :::
        /// </summary>
        public static bool PromptInstance
        {
            // Unlike the other SETTINGS flags, this one defaults to off.
            get { return GetUIntValue("SETTINGS", "PROMPTINSTANCE", 0, GdiParameters) == 1; }

            set { SetUIntValue("SETTINGS", "PROMPTINSTANCE", value ? 1U : 0U, GdiParameters); }
        }

        #endregion Public properties

        #region Public methods

        /// <summary>
        /// :::en
        /// Save options
        /// :::ja
        /// オプションを 保存
        /// :::
        /// </summary>
        public static void Save()
        {
            // All three files are written only when the GDI file is writable. If it is not, the
            // GUI and prefix files are not saved either.
            if (!FileHelper.HasAccessRightsToFileEx(GdiOptionsFilePath))
            {
                return;
            }

            // Each parameter set must be loaded already; a null set throws here.
            GdiParameters.WriteParameters(GdiOptionsFilePath);
            GuiParameters.WriteParameters(GuiOptionsFilePath);
            PrefixParameters.WriteParameters(PrefixOptionsFilePath);
        }

        /// <summary>
        /// :::en
        /// Load options
        /// :::ja
        /// オプションの読み込み
        /// :::
        /// </summary>
        public static void Load()
        {
            // The native layer reads the GDI file only if it exists. The managed sets are read
            // whether or not the file exists.
            if (File.Exists(GdiOptionsFilePath))
            {
                GDI.LoadGDI(GdiOptionsFilePath);
            }

            GdiParameters = GdiParameters.ReadParameters(GdiOptionsFilePath);
            GuiParameters = GdiParameters.ReadParameters(GuiOptionsFilePath);
            PrefixParameters = GdiParameters.ReadParameters(PrefixOptionsFilePath);
        }

        /// <summary>
        /// :::en
        /// Load options with checking if there any changed.
        /// :::ja
        /// 変更された物があるかどうかのチェックをしての、オプションの読み込み
        /// :::
        /// </summary>
        /// <returns>
        /// :::en
        /// If loaded options differ from the current settings then returns false.
        /// :::ja
        /// 読み込んだオプションが、現在の設定と異なる場合、falseを返します。
        /// :::
        /// </returns>
        public static bool LoadEx()
        {
            // References to the old sets are kept before Load replaces them. ShowGrid and
            // ShowVarsEditor are read now because they come from GuiParameters, which Load also
            // replaces.
            var prevParameters = GdiParameters;
            var prevPrefixParameters = PrefixParameters;
            var prevShowGrid = ShowGrid;
            var prevShowVarsEditor = ShowVarsEditor;

            Load();

            // Only GDI, prefix and two display flags are compared. Other GUI options can change
            // and this still returns true.
            if (!IsEquals(prevParameters, GdiParameters))
            {
                return false;
            }

            if (!IsEquals(prevPrefixParameters, PrefixParameters))
            {
                return false;
            }

            if (prevShowGrid != ShowGrid)
            {
                return false;
            }

            if (prevShowVarsEditor != ShowVarsEditor)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// :::en
        /// Compare two option sets
        /// :::ja
        /// 2つのオプションセットの比較
        /// :::
        /// </summary>
        /// <param name="params1">
        /// :::en
        /// Set 1
        /// :::ja
        /// セット1
        /// :::
        /// </param>
        /// <param name="params2">
        /// :::en
        /// Set 2
        /// :::ja
        /// セット2
        /// :::
        /// </param>
        /// <returns>
        /// :::en
        /// True - if option sets identical, false - otherwise
        /// :::ja
        /// オプションセットが同じであった場合は、true、そうでない場合は、false
        /// :::
        /// </returns>
        protected static bool IsEquals(GdiParameters params1, GdiParameters params2)
        {
            // differ if any parameter set is null or the counts differ
            if (params1 == null || params2 == null || params1.Count != params2.Count)
            {
                return false;
            }

            // Two sets are equal when they have the same count and each parameter of params1
            // equals the one in params2 under the same extended key. The comparison uses the !=
            // operator, so the result depends on how GdiParameter defines equality.
            return !(from pair in params1 select pair.Value into p1 select new { p1, p2 = params2.GetParameter(p1.ExtendedKey) } into tuple where tuple.p1 != tuple.p2 select tuple.p1).Any();
        }

        #endregion Public methods

        #region Protected methods

        /// <summary>
        /// :::en
        /// Get a parameter value from the specified parameter set as a string.
        /// :::ja
        /// 指定されたパラメータ設定から、文字列として、パラメータ値を取得してください。
        /// :::
        /// </summary>
        /// <param name="group">
        /// :::en
        /// Parameter's group.
        /// :::ja
        /// パラメータのグループ
        /// :::
        /// </param>
        /// <param name="key">
        /// :::en
        /// Parameter's key name.
        /// :::ja
        /// パラメータの主キー名
        /// :::
        /// </param>
        /// <param name="defVal">
        /// :::en
        /// Default value if specified parameter key is not found.
        /// :::ja
        /// 指定されたパラメータ主キーが、見つかりませんでした場合、既定値
        /// :::
        /// </param>
        /// <param name="parameters">
        /// :::en
        /// Parameter set to relate to.
        /// :::ja
        /// 関連するパラメータセット
        /// :::
        /// </param>
        /// <returns>
        /// :::en
        /// Parameter's value.
        /// :::ja
        /// パラメータ値。
        /// :::
        /// </returns>
        protected static string GetStringValue(string group, string key, string defVal, GdiParameters parameters)
        {
            // The getters below share one pattern: when a key is missing, the default is stored
            // and all files are saved, so a read can write to disk.
            var prm = parameters.GetParameter(group, key);
            if (prm != null)
            {
                return prm.Value;
            }

            parameters.SetParameter(new GdiParameter(group, key, defVal));
            Save();
            return defVal;
        }

        /// <summary>
        /// :::en
        /// Set a parameter to the parameter set, stored in parameters, from string.
        /// :::ja
        /// 文字列から、パラメータ変数のパラメータセットに、パラメータを設定します。
        /// :::
        /// </summary>
        /// <param name="group">
        /// :::en
        /// Parameter's group.
        /// :::ja
        /// パラメータのグループ
        /// :::
        /// </param>
        /// <param name="key">
        /// :::en
        /// Parameter's key name.
        /// :::ja
        /// パラメータの主キー名
        /// :::
        /// </param>
        /// <param name="val">
        /// :::en
        /// Parameter's value to set.
        /// :::ja
        /// 設定するべきパラメータ値
        /// :::
        /// </param>
        /// <param name="parameters">
        /// :::en
        /// Parameter set to set parameter to.
        /// :::ja
        /// パラメータを設定するパラメータセット
        /// :::
        /// </param>
        protected static void SetStringValue(string group, string key, string val, GdiParameters parameters)
        {
            // Every setter saves all files at once, so setting several options in a row writes
            // every file each time.
            var prm = parameters.GetParameter(group, key);
            if (prm != null)
            {
                prm.Value = val;
            }
            else
            {
                parameters.SetParameter(new GdiParameter(group, key, val));
            }

            Save();
        }

        /// <summary>
        /// :::en
        /// Get a parameter value from the specified parameter set as boolean.
        /// :::ja
        /// ブール値として、指定されたパラメータ設定からパラメータ値を取得してください。
        /// :::
        /// </summary>
        /// <param name="group">
        /// :::en
        /// Parameter's group.
        /// :::ja
        /// パラメータのグループ
        /// :::
        /// </param>
        /// <param name="key">
        /// :::en
        /// Parameter's key name.
        /// :::ja
        /// パラメータの主キー名
        /// :::
        /// </param>
        /// <param name="defVal">
        /// :::en
        /// Default value if specified parameter key is not found.
        /// :::ja
        /// 指定されたパラメータ主キーが、見つかりませんでした場合、既定値
        /// :::
        /// </param>
        /// <param name="parameters">
        /// :::en
        /// Parameter set to relate to.
        /// :::ja
        /// 関連するパラメータセット
        /// :::
        /// </param>
        /// <returns>
        /// :::en
        /// Parameter's value.
        /// :::ja
        /// パラメータ値
        /// :::
        /// </returns>
        protected static bool GetBooleanValue(string group, string key, bool defVal, GdiParameters parameters)
        {
            // A stored parameter that is not a BooleanGdiParameter counts as missing and is
            // replaced by a new entry with the default.
            var prm = parameters.GetParameter(group, key) as BooleanGdiParameter;
            if (prm != null)
            {
                return prm.BooleanValue;
            }

            parameters.SetParameter(new BooleanGdiParameter(group, key, defVal));
            Save();
            return defVal;
        }

        /// <summary>
        /// :::en
        /// Set a parameter to the parameter set, stored in parameters, as boolean.
        /// :::ja
        /// ブールとして、パラメータ変数のパラメータセットにパラメータを設定します。
        /// :::
        /// </summary>
        /// <param name="group">
        /// :::en
        /// Parameter's group.
        /// :::ja
        /// パラメータのグループ
        /// :::
        /// </param>
        /// <param name="key">
        /// :::en
        /// Parameter's key name.
        /// :::ja
        /// パラメータの主キー名
        /// :::
        /// </param>
        /// <param name="val">
        /// :::en
        /// Parameter's value to set.
        /// :::ja
        /// 設定するパラメータ値
        /// :::
        /// </param>
        /// <param name="parameters">
        /// :::en
        /// Parameter set to set parameter to.
        /// :::ja
        /// パラメータを設定するパラメータセット
        /// :::
        /// </param>
        protected static void SetBooleanValue(string group, string key, bool val, GdiParameters parameters)
        {
            var prm = parameters.GetParameter(group, key) as BooleanGdiParameter;
            if (prm != null)
            {
                prm.BooleanValue = val;
            }
            else
            {
                parameters.SetParameter(new BooleanGdiParameter(group, key, val));
            }

            Save();
        }

        /// <summary>
        /// :::en
        /// Get a parameter value from the specified parameter set as unsigned integer 32.
        /// :::ja
        /// unsigned integer 32として、指定されたパラメータ設定からパラメータ値を取得してください。
        /// :::
        /// </summary>
        /// <param name="group">
        /// :::en
        /// Parameter's group.
        /// :::ja
        /// パラメータのグループ
        /// :::
        /// </param>
        /// <param name="key">
        /// :::en
        /// Parameter's key name.
        /// :::ja
        /// パラメータの主キー名
        /// :::
        /// </param>
        /// <param name="defVal">
        /// :::en
        /// Default value if specified parameter key is not found.
        /// :::ja
        /// 指定されたパラメータ主キーが、見つかりませんでした場合、既定値
        /// :::
        /// </param>
        /// <param name="parameters">
        /// :::en
        /// Parameter set to relate to.
        /// :::ja
        /// 関連するパラメータセット
        /// :::
        /// </param>
        /// <returns>
        /// :::en
        /// Parameter's value.
        /// :::ja
        /// パラメータ値
        /// :::
        /// </returns>
        protected static uint GetUIntValue(string group, string key, uint defVal, GdiParameters parameters)
        {
            var prm = parameters.GetParameter(group, key);
            if (prm != null)
            {
                uint res;
                // Text that does not parse returns the default but is left stored; it is not
                // rewritten.
                return uint.TryParse(prm.Value, out res) ? res : defVal;
            }

            parameters.SetParameter(
                new GdiParameter(group, key, defVal.ToString(CultureInfo.InvariantCulture)));
            Save();
            return defVal;
        }

        /// <summary>
        /// :::en
        /// Set a parameter to the parameter set, stored in parameters, as unsigned integer 32.
        /// :::ja
        /// unsigned integer 32として、パラメータ変数のパラメータセットにパラメータを設定します。
        /// :::
        /// </summary>
        /// <param name="group">
        /// :::en
        /// Parameter's group.
        /// :::ja
        /// パラメータのグループ
        /// :::
        /// </param>
        /// <param name="key">
        /// :::en
        /// Parameter's key name.
        /// :::ja
        /// パラメータの主キー名
        /// :::
        /// </param>
        /// <param name="val">
        /// :::en
        /// Parameter's value to set.
        /// :::ja
        /// 設定するべきパラメータ値
        /// :::
        /// </param>
        /// <param name="parameters">
        /// :::en
        /// Parameter set to set parameter to.
        /// :::ja
        /// パラメータを設定するパラメータセット
        /// :::
        /// </param>
        protected static void SetUIntValue(string group, string key, uint val, GdiParameters parameters)
        {
            var prm = parameters.GetParameter(group, key);
            if (prm != null)
            {
                prm.Value = val.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                parameters.SetParameter(
                    new GdiParameter(group, key, val.ToString(CultureInfo.InvariantCulture)));
            }

            Save();
        }

        /// <summary>
        /// :::en
        /// Get a parameter value from the specified parameter set as integer 32.
        /// :::ja
        /// integer 32として、指定されたパラメータ設定からパラメータ値を取得してください。
        /// :::
        /// </summary>
        /// <param name="group">
        /// :::en
        /// Parameter's group.
        /// :::ja
        /// パラメータのグループ
        /// :::
        /// </param>
        /// <param name="key">
        /// :::en
        /// Parameter's key name.
        /// :::ja
        /// パラメータの主キー名
        /// :::
        /// </param>
        /// <param name="defVal">
        /// :::en
        /// Default value if specified parameter key is not found.
        /// :::ja
        /// 指定されたパラメータ主キーが、見つかりませんでした場合、既定値
        /// :::
        /// </param>
        /// <param name="parameters">
        /// :::en
        /// Parameter set to relate to.
        /// :::ja
        /// 関連するパラメータセット
        /// :::
        /// </param>
        /// <returns>
        /// :::en
        /// Parameter's value.
        /// :::ja
        /// パラメータ値
        /// :::
        /// </returns>
        protected static int GetIntValue(string group, string key, int defVal, GdiParameters parameters)
        {
            var prm = parameters.GetParameter(group, key);
            if (prm != null)
            {
                int res;
                return int.TryParse(prm.Value, out res) ? res : defVal;
            }

            parameters.SetParameter(new GdiParameter(group, key, defVal.ToString(CultureInfo.InvariantCulture)));
            Save();
            return defVal;
        }

        /// <summary>
        /// :::en
        /// Set a parameter to the parameter set, stored in parameters, as integer 32.
        /// :::ja
        /// integer 32として、パラメータ変数のパラメータセットにパラメータを設定します。
        /// :::
        /// </summary>
        /// <param name="group">
        /// :::en
        /// Parameter's group.
        /// :::ja
        /// パラメータのグループ
        /// :::
        /// </param>
        /// <param name="key">
        /// :::en
        /// Parameter's key name.
        /// :::ja
        /// パラメータの主キー名
        /// :::
        /// </param>
        /// <param name="val">
        /// :::en
        /// Parameter's value to set.
        /// :::ja
        /// 設定するべきパラメータ値
        /// :::
        /// </param>
        /// <param name="parameters">
        /// :::en
        /// Parameter set to set parameter to.
        /// :::ja
        /// パラメータを設定するパラメータセット
        /// :::
        /// </param>
        protected static void SetIntValue(string group, string key, int val, GdiParameters parameters)
        {
            var prm = parameters.GetParameter(group, key);
            if (prm != null)
            {
                prm.Value = val.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                parameters.SetParameter(
                    new GdiParameter(group, key, val.ToString(CultureInfo.InvariantCulture)));
            }

            Save();
        }

        /// <summary>
        /// :::en
        /// Get a parameter as TooltipGdiParameter object from the parameter set.
        /// :::ja
        /// パラメータ設定から、TooltipGdiParameter オブジェクトとして、パラメータを取得してください。
        /// :::
        /// </summary>
        /// <param name="group">
        /// :::en
        /// Parameter's group.
        /// :::ja
        /// パラメータのグループ
        /// :::
        /// </param>
        /// <param name="key">
        /// :::en
        /// Parameter's key.
        /// :::ja
        /// パラメータ主キー
        /// :::
        /// </param>
        /// <returns>
        /// :::en
        /// TooltipGdiParameter object.
        /// :::ja
        /// TooltipGdiParameter オブジェクト
        /// :::
        /// </returns>
        protected static TooltipGdiParameter GetTooltipValue(string group, string key)
        {
            var prm = GdiParameters.GetParameter(group, key) as TooltipGdiParameter;
            if (prm != null)
            {
                return prm;
            }

            // A new tooltip parameter starts with the text "0", and the same stored instance is
            // returned so callers can change it.
            prm = new TooltipGdiParameter(group, key, "0");
            GdiParameters.SetParameter(prm);
            Save();
            return prm;
        }

        #endregion Protected methods
    }
}
