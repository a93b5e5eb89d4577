namespace TFTPServer.UI.Properties {
    using System;
    using System.Reflection;

    /// <summary>
    ///   Класс ресурса со строгим типом для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и вызовите ResGen
    // снова или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TFTPServer.UI.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгим типом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Entered invalid integer number..
        /// </summary>
        public static string IntegerValidationRule_Validate_Entered_invalid_integer_number_ {
            get {
                return ResourceManager.GetString("IntegerValidationRule_Validate_Entered_invalid_integer_number_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Field should not be empty!.
        /// </summary>
        public static string IntegerValidationRule_Validate_Field_should_not_be_empty_ {
            get {
                return ResourceManager.GetString("IntegerValidationRule_Validate_Field_should_not_be_empty_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Should be in the range {0} to {1}!.
        /// </summary>
        public static string IntegerValidationRule_Validate_Should_be_in_the_range__0__to__1__ {
            get {
                return ResourceManager.GetString("IntegerValidationRule_Validate_Should_be_in_the_range__0__to__1__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Should be valid IP address..
        /// </summary>
        public static string IPAddressRelationValidationRule_ipRegexErrorMessage_Should_be_valid_IP_address_ {
            get {
                return ResourceManager.GetString("IPAddressRelationValidationRule_ipRegexErrorMessage_Should_be_valid_IP_address_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на End Address - {0}.
        /// </summary>
        public static string IPAddressRelationValidationRule_Validate_End_Address___0_ {
            get {
                return ResourceManager.GetString("IPAddressRelationValidationRule_Validate_End_Address___0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Properties not found!.
        /// </summary>
        public static string IPAddressRelationValidationRule_Validate_Properties_not_found_ {
            get {
                return ResourceManager.GetString("IPAddressRelationValidationRule_Validate_Properties_not_found_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Start Address - {0}.
        /// </summary>
        public static string IPAddressRelationValidationRule_Validate_Start_Address___0_ {
            get {
                return ResourceManager.GetString("IPAddressRelationValidationRule_Validate_Start_Address___0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Start address must be lesser than End address!.
        /// </summary>
        public static string IPAddressRelationValidationRule_Validate_Start_address_must_be_lesser_than_End_address_ {
            get {
                return ResourceManager.GetString("IPAddressRelationValidationRule_Validate_Start_address_must_be_lesser_than_End_addre" +
                        "ss_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Allow downloads:.
        /// </summary>
        public static string IPPermissionView_Allowdownloads {
            get {
                return ResourceManager.GetString("IPPermissionView_Allowdownloads", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Allow uploads:.
        /// </summary>
        public static string IPPermissionView_Allowuploads {
            get {
                return ResourceManager.GetString("IPPermissionView_Allowuploads", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на End address:.
        /// </summary>
        public static string IPPermissionView_EndAddress {
            get {
                return ResourceManager.GetString("IPPermissionView_EndAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Start address:.
        /// </summary>
        public static string IPPermissionView_StartAddress {
            get {
                return ResourceManager.GetString("IPPermissionView_StartAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cancel.
        /// </summary>
        public static string IPPermissionViewModel_CancelCommand_Cancel {
            get {
                return ResourceManager.GetString("IPPermissionViewModel_CancelCommand_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на OK.
        /// </summary>
        public static string IPPermissionViewModel_OkCommand_OK {
            get {
                return ResourceManager.GetString("IPPermissionViewModel_OkCommand_OK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Error occured!
        ///
        ///{0}.
        /// </summary>
        public static string IPPermissionViewModel_OkExecute_ {
            get {
                return ResourceManager.GetString("IPPermissionViewModel_OkExecute_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Unlock scrolling.
        /// </summary>
        public static string MainView__Unlockscrolling {
            get {
                return ResourceManager.GetString("MainView__Unlockscrolling", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на lock/unlock scrolling.
        /// </summary>
        public static string MainView_cbLog_lockunlockscrolling {
            get {
                return ResourceManager.GetString("MainView_cbLog_lockunlockscrolling", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Terminate session.
        /// </summary>
        public static string MainView_Client {
            get {
                return ResourceManager.GetString("MainView_Client", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на File Name.
        /// </summary>
        public static string MainView_FileName {
            get {
                return ResourceManager.GetString("MainView_FileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Trivial FTP Server.
        /// </summary>
        public static string MainView_Header_TFTPServer {
            get {
                return ResourceManager.GetString("MainView_Header_TFTPServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Lock scrolling.
        /// </summary>
        public static string MainView_Lockscrolling {
            get {
                return ResourceManager.GetString("MainView_Lockscrolling", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Progress.
        /// </summary>
        public static string MainView_Progress {
            get {
                return ResourceManager.GetString("MainView_Progress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Remaining.
        /// </summary>
        public static string MainView_Remaining {
            get {
                return ResourceManager.GetString("MainView_Remaining", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Root.
        /// </summary>
        public static string MainView_Root {
            get {
                return ResourceManager.GetString("MainView_Root", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Speed.
        /// </summary>
        public static string MainView_Speed {
            get {
                return ResourceManager.GetString("MainView_Speed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Logs.
        /// </summary>
        public static string MainView_tbiLogLogs {
            get {
                return ResourceManager.GetString("MainView_tbiLogLogs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Total size.
        /// </summary>
        public static string MainView_TotalSize {
            get {
                return ResourceManager.GetString("MainView_TotalSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Upload type.
        /// </summary>
        public static string MainView_UploadTypeColumnHeader {
            get {
                return ResourceManager.GetString("MainView_UploadTypeColumnHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Browse root folder.
        /// </summary>
        public static string MainViewModel_BrowseRootFolderCommand_Browse_Root_Folder {
            get {
                return ResourceManager.GetString("MainViewModel_BrowseRootFolderCommand_Browse_Root_Folder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Can not open a folder with the log file.
        /// </summary>
        public static string MainViewModel_BrowseRootFolderExecute_Can_not_open_a_folder_with_the_log_file {
            get {
                return ResourceManager.GetString("MainViewModel_BrowseRootFolderExecute_Can_not_open_a_folder_with_the_log_file", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Browse settings folder.
        /// </summary>
        public static string MainViewModel_BrowseSettingsFolderCommand_Browse_Settings_Folder {
            get {
                return ResourceManager.GetString("MainViewModel_BrowseSettingsFolderCommand_Browse_Settings_Folder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Can not open a folder with the settings file.
        /// </summary>
        public static string MainViewModel_BrowseSettingsFolderExecute_Can_not_open_a_folder_with_the_settings_file {
            get {
                return ResourceManager.GetString("MainViewModel_BrowseSettingsFolderExecute_Can_not_open_a_folder_with_the_settings_fi" +
                        "le", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Clear log window.
        /// </summary>
        public static string MainViewModel_ClearLogCommand_Clear_log_window {
            get {
                return ResourceManager.GetString("MainViewModel_ClearLogCommand_Clear_log_window", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Can not clear the log text.
        /// </summary>
        public static string MainViewModel_ClearLogExecute_Can_not_clear_the_log_text {
            get {
                return ResourceManager.GetString("MainViewModel_ClearLogExecute_Can_not_clear_the_log_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Log window has been cleared..
        /// </summary>
        public static string MainViewModel_ClearLogExecute_Log_window_has_been_cleared_ {
            get {
                return ResourceManager.GetString("MainViewModel_ClearLogExecute_Log_window_has_been_cleared_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Exit.
        /// </summary>
        public static string MainViewModel_ExitApplicationCommand_Exit {
            get {
                return ResourceManager.GetString("MainViewModel_ExitApplicationCommand_Exit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 
        ///.
        /// </summary>
        public static string MainViewModel_ExitApplicationExecute_ {
            get {
                return ResourceManager.GetString("MainViewModel_ExitApplicationExecute_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Are you sure you want to Exit TFTP Server?.
        /// </summary>
        public static string MainViewModel_ExitApplicationExecute_Are_you_sure_you_want_to_Exit_TFTP_Server__ {
            get {
                return ResourceManager.GetString("MainViewModel_ExitApplicationExecute_Are_you_sure_you_want_to_Exit_TFTP_Server__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Open.
        /// </summary>
        public static string MainViewModel_RestoreFromTrayCommand_Open {
            get {
                return ResourceManager.GetString("MainViewModel_RestoreFromTrayCommand_Open", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Help.
        /// </summary>
        public static string MainViewModel_ShowHelpCommand_Help {
            get {
                return ResourceManager.GetString("MainViewModel_ShowHelpCommand_Help", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Options.
        /// </summary>
        public static string MainViewModel_ShowSettingsCommand_Options {
            get {
                return ResourceManager.GetString("MainViewModel_ShowSettingsCommand_Options", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Start.
        /// </summary>
        public static string MainViewModel_StartServerCommand_Start {
            get {
                return ResourceManager.GetString("MainViewModel_StartServerCommand_Start", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Stop.
        /// </summary>
        public static string MainViewModel_StopServerCommand_Stop {
            get {
                return ResourceManager.GetString("MainViewModel_StopServerCommand_Stop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Server is currently waiting for active transmissions to be completed and then stops. Do you want to terminate active transmissions immidiately?.
        /// </summary>
        public static string MainViewModel_StopServerExecute_Server_is_currently_waiting_for_active_transmissions_to_be_completed_and_then_stops__Do_you_want_to_terminate_active_transmissions_immidiately_ {
            get {
                return ResourceManager.GetString("MainViewModel_StopServerExecute_Server_is_currently_waiting_for_active_transmissions" +
                        "_to_be_completed_and_then_stops__Do_you_want_to_terminate_active_transmissions_i" +
                        "mmidiately_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Should be valid folder path!.
        /// </summary>
        public static string RegexValidationRule_RegexValidationRule_Should_be_valid_folder_path_ {
            get {
                return ResourceManager.GetString("RegexValidationRule_RegexValidationRule_Should_be_valid_folder_path_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Field should not be empty!.
        /// </summary>
        public static string RegexValidationRule_Validate_Field_should_not_be_empty_ {
            get {
                return ResourceManager.GetString("RegexValidationRule_Validate_Field_should_not_be_empty_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на End address:.
        /// </summary>
        public static string RemoteAgentPermissionView_EndAddress {
            get {
                return ResourceManager.GetString("RemoteAgentPermissionView_EndAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Start address:.
        /// </summary>
        public static string RemoteAgentPermissionView_StartAddress {
            get {
                return ResourceManager.GetString("RemoteAgentPermissionView_StartAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cancel.
        /// </summary>
        public static string RemoteAgentPermissionViewModel_CancelCommand_Cancel {
            get {
                return ResourceManager.GetString("RemoteAgentPermissionViewModel_CancelCommand_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на OK.
        /// </summary>
        public static string RemoteAgentPermissionViewModel_OkCommand_OK {
            get {
                return ResourceManager.GetString("RemoteAgentPermissionViewModel_OkCommand_OK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Error occured!
        ///
        ///{0}.
        /// </summary>
        public static string RemoteAgentPermissionViewModel_OkExecute_ {
            get {
                return ResourceManager.GetString("RemoteAgentPermissionViewModel_OkExecute_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на N/A.
        /// </summary>
        public static string SessionToRemainConverter_Convert_N_A {
            get {
                return ResourceManager.GetString("SessionToRemainConverter_Convert_N_A", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на :     Root Folder.
        /// </summary>
        public static string SettingsView_____Root_Folder {
            get {
                return ResourceManager.GetString("SettingsView_____Root_Folder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Filesize (upload):.
        /// </summary>
        public static string SettingsView__Filesizeupload {
            get {
                return ResourceManager.GetString("SettingsView__Filesizeupload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Upload settings during filename conflict:.
        /// </summary>
        public static string SettingsView__Upload_settings_during_filename_conflict {
            get {
                return ResourceManager.GetString("SettingsView__Upload_settings_during_filename_conflict", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Address Range.
        /// </summary>
        public static string SettingsView_AddressRange {
            get {
                return ResourceManager.GetString("SettingsView_AddressRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Advanced.
        /// </summary>
        public static string SettingsView_Advanced {
            get {
                return ResourceManager.GetString("SettingsView_Advanced", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Allow downloads and uploads.
        /// </summary>
        public static string SettingsView_Allowdownloadsanduploads {
            get {
                return ResourceManager.GetString("SettingsView_Allowdownloadsanduploads", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Allow downloads only.
        /// </summary>
        public static string SettingsView_AllowDownloadsOnly {
            get {
                return ResourceManager.GetString("SettingsView_AllowDownloadsOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Bind to this address and port:.
        /// </summary>
        public static string SettingsView_Bind_to_this_address_and_port {
            get {
                return ResourceManager.GetString("SettingsView_Bind_to_this_address_and_port", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Connection Configuration.
        /// </summary>
        public static string SettingsView_ConnectionConfiguration {
            get {
                return ResourceManager.GetString("SettingsView_ConnectionConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Enable directory creation for TFTP Server.
        /// </summary>
        public static string SettingsView_CreteDirTxt {
            get {
                return ResourceManager.GetString("SettingsView_CreteDirTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Enable integration with What&apos;s Up Gold:.
        /// </summary>
        public static string SettingsView_EnableintegrationwithWhatsConfigured {
            get {
                return ResourceManager.GetString("SettingsView_EnableintegrationwithWhatsConfigured", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Error.
        /// </summary>
        public static string SettingsView_Error {
            get {
                return ResourceManager.GetString("SettingsView_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Exceptions.
        /// </summary>
        public static string SettingsView_Exceptions {
            get {
                return ResourceManager.GetString("SettingsView_Exceptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Information.
        /// </summary>
        public static string SettingsView_Information {
            get {
                return ResourceManager.GetString("SettingsView_Information", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Logging Details Level:.
        /// </summary>
        public static string SettingsView_LoggingDetailsLevel {
            get {
                return ResourceManager.GetString("SettingsView_LoggingDetailsLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Enable detailed logging.
        /// </summary>
        public static string SettingsView_Logs {
            get {
                return ResourceManager.GetString("SettingsView_Logs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Main.
        /// </summary>
        public static string SettingsView_Main {
            get {
                return ResourceManager.GetString("SettingsView_Main", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Maximum retransmit:.
        /// </summary>
        public static string SettingsView_Maximum_retransmit {
            get {
                return ResourceManager.GetString("SettingsView_Maximum_retransmit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на None.
        /// </summary>
        public static string SettingsView_None {
            get {
                return ResourceManager.GetString("SettingsView_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Operation Mode.
        /// </summary>
        public static string SettingsView_OperationMode {
            get {
                return ResourceManager.GetString("SettingsView_OperationMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Operation mode:.
        /// </summary>
        public static string SettingsView_OperationModeGroup {
            get {
                return ResourceManager.GetString("SettingsView_OperationModeGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Overwrite existing file.
        /// </summary>
        public static string SettingsView_OverwriteExistingFile {
            get {
                return ResourceManager.GetString("SettingsView_OverwriteExistingFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на IP Permissions.
        /// </summary>
        public static string SettingsView_Permission {
            get {
                return ResourceManager.GetString("SettingsView_Permission", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Rename existing file.
        /// </summary>
        public static string SettingsView_RenameExistingFile {
            get {
                return ResourceManager.GetString("SettingsView_RenameExistingFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Root Folder.
        /// </summary>
        public static string SettingsView_Root_Folder {
            get {
                return ResourceManager.GetString("SettingsView_Root_Folder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Security.
        /// </summary>
        public static string SettingsView_Security {
            get {
                return ResourceManager.GetString("SettingsView_Security", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Send an error to the client.
        /// </summary>
        public static string SettingsView_SendAnErrortoClient {
            get {
                return ResourceManager.GetString("SettingsView_SendAnErrortoClient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Timeout (seconds):.
        /// </summary>
        public static string SettingsView_Timeout_seconds {
            get {
                return ResourceManager.GetString("SettingsView_Timeout_seconds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Transfer Permissions.
        /// </summary>
        public static string SettingsView_TransferPermissions {
            get {
                return ResourceManager.GetString("SettingsView_TransferPermissions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Use Transfer Window Size.
        /// </summary>
        public static string SettingsView_UseTransferWindowSize {
            get {
                return ResourceManager.GetString("SettingsView_UseTransferWindowSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на What&apos;s Up Gold.
        /// </summary>
        public static string SettingsView_WhatConfigured {
            get {
                return ResourceManager.GetString("SettingsView_WhatConfigured", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на What&apos;s Up Gold requires to restart TFTP Server after changes are made. It will close all active connections and start again!.
        /// </summary>
        public static string SettingsView_WhatsGoldMessage {
            get {
                return ResourceManager.GetString("SettingsView_WhatsGoldMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на What&apos;s Up Gold Interface and port.
        /// </summary>
        public static string SettingsView_WhatsInterfaceAndPort {
            get {
                return ResourceManager.GetString("SettingsView_WhatsInterfaceAndPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;What&apos;s Up Gold Remote Agent&quot; Configuration.
        /// </summary>
        public static string SettingsView_WhatsIPPermissions {
            get {
                return ResourceManager.GetString("SettingsView_WhatsIPPermissions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Add.
        /// </summary>
        public static string SettingsViewModel_AddPermissionCommand_Add {
            get {
                return ResourceManager.GetString("SettingsViewModel_AddPermissionCommand_Add", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Add IP Permission.
        /// </summary>
        public static string SettingsViewModel_AddPermissionExecute_Add_IP_Permission {
            get {
                return ResourceManager.GetString("SettingsViewModel_AddPermissionExecute_Add_IP_Permission", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Add Remote Agent IP Permission.
        /// </summary>
        public static string SettingsViewModel_AddRemoteAgentIPPermissionExecute_Add_Remote_Agent_IP_Permission {
            get {
                return ResourceManager.GetString("SettingsViewModel_AddRemoteAgentIPPermissionExecute_Add_Remote_Agent_IP_Permission", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Default.
        /// </summary>
        public static string SettingsViewModel_ApplyDefaultSettingsCommand_Default {
            get {
                return ResourceManager.GetString("SettingsViewModel_ApplyDefaultSettingsCommand_Default", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на All options will be reset to their default values. Are you sure you want to proceed?.
        /// </summary>
        public static string SettingsViewModel_ApplyDefaultSettingsExecute_All_options_will_be_reset_to_their_default_values__Are_you_sure_you_want_to_proceed_ {
            get {
                return ResourceManager.GetString("SettingsViewModel_ApplyDefaultSettingsExecute_All_options_will_be_reset_to_their_def" +
                        "ault_values__Are_you_sure_you_want_to_proceed_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Browse.
        /// </summary>
        public static string SettingsViewModel_BrowseRootFolderCommand_Browse {
            get {
                return ResourceManager.GetString("SettingsViewModel_BrowseRootFolderCommand_Browse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Select path for the new root folder of TFTP Server.
        /// </summary>
        public static string SettingsViewModel_BrowseRootFolderExecute_Select_path_for_the_new_root_folder_of_TFTP_Server {
            get {
                return ResourceManager.GetString("SettingsViewModel_BrowseRootFolderExecute_Select_path_for_the_new_root_folder_of_TFTP" +
                        "_Server", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cancel.
        /// </summary>
        public static string SettingsViewModel_CancelCommand_Cancel {
            get {
                return ResourceManager.GetString("SettingsViewModel_CancelCommand_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Edit.
        /// </summary>
        public static string SettingsViewModel_EditPermissionCommand_Edit {
            get {
                return ResourceManager.GetString("SettingsViewModel_EditPermissionCommand_Edit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Edit IP Permission.
        /// </summary>
        public static string SettingsViewModel_EditPermissionExecute_Edit_IP_Permission {
            get {
                return ResourceManager.GetString("SettingsViewModel_EditPermissionExecute_Edit_IP_Permission", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Install.
        /// </summary>
        public static string SettingsViewModel_InstallServiceCommand_Install_TFTP_Server_as_a_service {
            get {
                return ResourceManager.GetString("SettingsViewModel_InstallServiceCommand_Install_TFTP_Server_as_a_service", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Please click OK to restart it now..
        /// </summary>
        public static string SettingsViewModel_InstallServicePreparation_Please_click_OK_to_restart_it_now_ {
            get {
                return ResourceManager.GetString("SettingsViewModel_InstallServicePreparation_Please_click_OK_to_restart_it_now_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Server is currently waiting for active transmissions to be completed and then stops. Do you want to terminate active transmissions immidiately?.
        /// </summary>
        public static string SettingsViewModel_InstallServicePreparation_Server_is_currently_waiting_for_active_transmissions_to_be_completed_and_then_stops__Do_you_want_to_terminate_active_transmissions_immidiately_ {
            get {
                return ResourceManager.GetString("SettingsViewModel_InstallServicePreparation_Server_is_currently_waiting_for_active_tr" +
                        "ansmissions_to_be_completed_and_then_stops__Do_you_want_to_terminate_active_tran" +
                        "smissions_immidiately_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Service was installed successfully, but when exception occured: {0}.
        /// </summary>
        public static string SettingsViewModel_InstallServicePreparation_Service_was_installed_successfully__but_when_exception_occured___0_ {
            get {
                return ResourceManager.GetString("SettingsViewModel_InstallServicePreparation_Service_was_installed_successfully__but_w" +
                        "hen_exception_occured___0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на To complete the action the application need to be restarted.
        /// </summary>
        public static string SettingsViewModel_InstallServicePreparation_To_complete_the_action_the_application_need_to_be_restarted_ {
            get {
                return ResourceManager.GetString("SettingsViewModel_InstallServicePreparation_To_complete_the_action_the_application_ne" +
                        "ed_to_be_restarted_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на You are about to install TFTP Server to run as a service..
        /// </summary>
        public static string SettingsViewModel_InstallServicePreparation_You_are_about_to_install_TFTP_Server_to_run_as_a_service_ {
            get {
                return ResourceManager.GetString("SettingsViewModel_InstallServicePreparation_You_are_about_to_install_TFTP_Server_to_ru" +
                        "n_as_a_service_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Service was not installed successfully. Exception occured: {0}.
        /// </summary>
        public static string SettingsViewModel_InstallServiceProcedure_Service_was_not_installed_successfully__Exception_occured___0_ {
            get {
                return ResourceManager.GetString("SettingsViewModel_InstallServiceProcedure_Service_was_not_installed_successfully__Ex" +
                        "ception_occured___0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на You do not have enough rights to install service on your system. Please  refer to the help to solve this issue!.
        /// </summary>
        public static string SettingsViewModel_InstallServiceProcedure_You_do_not_have_enough_rights_to_install_service_on_your_system__Please__refer_to_the_help_to_solve_this_issue {
            get {
                return ResourceManager.GetString("SettingsViewModel_InstallServiceProcedure_You_do_not_have_enough_rights_to_install_se" +
                        "rvice_on_your_system__Please__refer_to_the_help_to_solve_this_issue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на You might not have enough rights to install service on your system. Please  refer to the help to solve this issue!.
        /// </summary>
        public static string SettingsViewModel_InstallServiceProcedure_You_might_not_have_enough_rights_to_install_service_on_your_system__Please__refer_to_the_help_to_solve_this_issue {
            get {
                return ResourceManager.GetString("SettingsViewModel_InstallServiceProcedure_You_might_not_have_enough_rights_to_install" +
                        "_service_on_your_system__Please__refer_to_the_help_to_solve_this_issue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на OK.
        /// </summary>
        public static string SettingsViewModel_OkCommand_OK {
            get {
                return ResourceManager.GetString("SettingsViewModel_OkCommand_OK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Remove.
        /// </summary>
        public static string SettingsViewModel_RemovePermissionCommand_Remove {
            get {
                return ResourceManager.GetString("SettingsViewModel_RemovePermissionCommand_Remove", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Please  restart application.
        /// </summary>
        public static string SettingsViewModel_RestartApplication_Please__restart_application {
            get {
                return ResourceManager.GetString("SettingsViewModel_RestartApplication_Please__restart_application", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Uninstall.
        /// </summary>
        public static string SettingsViewModel_UninstallServiceCommand_Uninstall_TFTP_Server_as_a_service {
            get {
                return ResourceManager.GetString("SettingsViewModel_UninstallServiceCommand_Uninstall_TFTP_Server_as_a_service", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на You are about to uninstall TFTP Server to run as a service..
        /// </summary>
        public static string SettingsViewModel_UninstallServicePreparation_You_are_about_to_uninstall_TFTP_Server_to_run_as_a_service_ {
            get {
                return ResourceManager.GetString("SettingsViewModel_UninstallServicePreparation_You_are_about_to_uninstall_TFTP_Server_" +
                        "to_run_as_a_service_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Service was not uninstalled successfully. Exception occured: {0}.
        /// </summary>
        public static string SettingsViewModel_UninstallServiceProcedure_Service_was_not_uninstalled_successfully__Exception_occured___0_ {
            get {
                return ResourceManager.GetString("SettingsViewModel_UninstallServiceProcedure_Service_was_not_uninstalled_successfully_" +
                        "_Exception_occured___0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на You do not have enough rights to uninstall service on your system: {0}. Please  refer to the help to solve this issue!.
        /// </summary>
        public static string SettingsViewModel_UninstallServiceProcedure_You_do_not_have_enough_rights_to_uninstall_service_on_your_system___0__Please__refer_to_the_help_to_solve_this_issue {
            get {
                return ResourceManager.GetString("SettingsViewModel_UninstallServiceProcedure_You_do_not_have_enough_rights_to_uninstal" +
                        "l_service_on_your_system___0__Please__refer_to_the_help_to_solve_this_issue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на You might not have enough rights to uninstall service on your system. Please refer to the help to solve this issue!.
        /// </summary>
        public static string SettingsViewModel_UninstallServiceProcedure_You_might_not_have_enough_rights_to_uninstall_service_on_your_system__Please__refer_to_the_help_to_solve_this_issue {
            get {
                return ResourceManager.GetString("SettingsViewModel_UninstallServiceProcedure_You_might_not_have_enough_rights_to_unins" +
                        "tall_service_on_your_system__Please__refer_to_the_help_to_solve_this_issue", resourceCulture);
            }
        }
        
        public static string SettingsViewVerbose {
            get {
                return ResourceManager.GetString("SettingsViewVerbose", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Port is busy by another program. Server cannot be started!.
        /// </summary>
        public static string TFTPServer_Run_Port_is_busy__Server_can_not_be_started___ {
            get {
                return ResourceManager.GetString("TFTPServer_Run_Port_is_busy__Server_can_not_be_started___", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Service has not been started.
        /// </summary>
        public static string TFTPService_has_not_been_started {
            get {
                return ResourceManager.GetString("TFTPService_has_not_been_started", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Service started sucessfully.
        /// </summary>
        public static string TFTPServiceProxy_Run_Service_started_sucessfully {
            get {
                return ResourceManager.GetString("TFTPServiceProxy_Run_Service_started_sucessfully", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Service stoped sucessfully.
        /// </summary>
        public static string TFTPServiceProxy_Stop_Service_stoped_sucessfully {
            get {
                return ResourceManager.GetString("TFTPServiceProxy_Stop_Service_stoped_sucessfully", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Service terminated sucessfully.
        /// </summary>
        public static string TFTPServiceProxy_Terminate_Service_terminated_sucessfully {
            get {
                return ResourceManager.GetString("TFTPServiceProxy_Terminate_Service_terminated_sucessfully", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Exception occured on service soft stop: {0}.
        /// </summary>
        public static string TFTPServiceProxy_TryToSoftStopService_Exception_occured_on_service_soft_stop___0_ {
            get {
                return ResourceManager.GetString("TFTPServiceProxy_TryToSoftStopService_Exception_occured_on_service_soft_stop___0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Service did not soft stoped due to specified timeout: {0} seconds.
        /// </summary>
        public static string TFTPServiceProxy_TryToSoftStopService_Service_did_not_soft_stoped_due_to_specified_timeout___0__seconds {
            get {
                return ResourceManager.GetString("TFTPServiceProxy_TryToSoftStopService_Service_did_not_soft_stoped_due_to_specified_tim" +
                        "eout___0__seconds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Exception occured on service start: {0}.
        /// </summary>
        public static string TFTPServiceProxy_TryToStartService_Exception_occured_on_service_start___0_ {
            get {
                return ResourceManager.GetString("TFTPServiceProxy_TryToStartService_Exception_occured_on_service_start___0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Service did not started due to permissions.
        /// </summary>
        public static string TFTPServiceProxy_TryToStartService_Service_did_not_started_due_to_permissions {
            get {
                return ResourceManager.GetString("TFTPServiceProxy_TryToStartService_Service_did_not_started_due_to_permissions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Service did not started due to specified timeout: {0} seconds.
        /// </summary>
        public static string TFTPServiceProxy_TryToStartService_Service_did_not_started_due_to_specified_timeout___0__seconds {
            get {
                return ResourceManager.GetString("TFTPServiceProxy_TryToStartService_Service_did_not_started_due_to_specified_timeout_" +
                        "__0__seconds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Exception occured on service terminate: {0}.
        /// </summary>
        public static string TFTPServiceProxy_TryToTerminateService_Exception_occured_on_service_terminate___0_ {
            get {
                return ResourceManager.GetString("TFTPServiceProxy_TryToTerminateService_Exception_occured_on_service_terminate___0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Service did not terminated due to specified timeout: {0} seconds.
        /// </summary>
        public static string TFTPServiceProxy_TryToTerminateService_Service_did_not_terminated_due_to_specified_timeout___0__seconds {
            get {
                return ResourceManager.GetString("TFTPServiceProxy_TryToTerminateService_Service_did_not_terminated_due_to_specified_tim" +
                        "eout___0__seconds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Options.
        /// </summary>
        public static string TFTPTool_ShowSettingsDialog_Options {
            get {
                return ResourceManager.GetString("TFTPTool_ShowSettingsDialog_Options", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Error starting server on startup:.
        /// </summary>
        public static string TFTPTool_Start_Error_starting_server_on_startup_ {
            get {
                return ResourceManager.GetString("TFTPTool_Start_Error_starting_server_on_startup_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Server is running. Interface - {0} Port - {1}.
        /// </summary>
        public static string TFTPTool_Start_Server_is_running__Interface___0___Port___1_ {
            get {
                return ResourceManager.GetString("TFTPTool_Start_Server_is_running__Interface___0___Port___1_", resourceCulture);
            }
        }
    }
}
