/*
 * Drives a registration form. The constructor takes the shared AppSettings and their saved form
 * fields and looks up a hardware identifier. OnLoad then fills those fields from SimpleStorage and
 * runtime data, matching each field by a substring of its name. Save and send both run
 * ValidateRequestFormFields first, which may seed a "RequestName" entry in SimpleStorage, and then
 * persist settings. Send also builds an ActivationRequest from the fields and reports a message
 * chosen by registration mode through the current module. Both view models here check their
 * license once per type in a static constructor, before first use.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using IY.MvvmBase.Core.Commands;
using Valtevia.Utils.Model;
using Valtevia.Utils;
using Valtevia.Utils.Model.Lic;
using Licensing;

namespace Valtevia.ClientCommon.ViewModel
{
    /// <summary>
    /// The LicenseProvider attribute tells LicenseManager.Validate in the static constructor which
    /// provider to ask for a license.
    /// </summary>
    [LicenseProvider(typeof(LicenseKeyProvider))]
    public class RegisterViewModel : ToolBase
    {
        /// <summary>
        /// Set in the constructor from MySettings.RegistrationFormSettings.RequestData; every field
        /// lookup below searches this collection by name.
        /// </summary>
        ObservableCollection<Field> _requestData;
        AppSettings _mySettings;
        string _notes;
        string _hardwareID;
        Field _selectedField;
        string _requestComments;
        bool _isStandAloneMode;
        bool _isFloatingMode;
        Visibility _progressVisibility;
        string _progressMessage;

        private RelayCommand<Window> _saveRequest_Command;
        private RelayCommand<Window> _sendRequest_Command;
        private RelayCommand _onClose_Command;

        #region NotifyMe (Properties that UI can be notified about a change)
        //Notify UI (ProgressMessage,ProgressVisibility)
        public string ProgressMessage { get => _progressMessage; set { _progressMessage = value; OnPropertyRaised("ProgressMessage"); } }
        public Visibility ProgressVisibility { get => _progressVisibility; set { _progressVisibility = value; OnPropertyRaised("ProgressVisibility"); } }
        public string RequestComments { get => _requestComments; set { _requestComments = value; OnPropertyRaised("RequestComments"); } }
        public bool IsStandAloneMode { get => _isStandAloneMode; set { _isStandAloneMode = value; OnPropertyRaised("IsStandAloneMode"); } }
        public bool IsFloatingMode { get => _isFloatingMode; set { _isFloatingMode = value; OnPropertyRaised("IsFloatingMode"); } }
        public string Notes { get => _notes; set { _notes = value; OnPropertyRaised("Notes"); } }
        public string HardwareID { get => _hardwareID; set { _hardwareID = value; OnPropertyRaised("HardwareID"); } }

        public AppSettings MySettings { get => _mySettings; set { _mySettings = value; OnPropertyRaised("MySettings"); } }
        public Field SelectedField { get => _selectedField; set { _selectedField = value; OnPropertyRaised("SelectedField"); } }

        /// <summary>
        ///  form data (save to MySettings.RegistrationFormSettings when send request)
        /// </summary>
        public ObservableCollection<Field> RequestData { get => _requestData; set { _requestData = value; OnPropertyRaised("RequestData"); } }

        #endregion

        /// <summary>
        /// Runs once per type, before the first instance is created. If the provider grants no
        /// valid license, LicenseManager.Validate throws, and the type then fails to initialize.
        /// </summary>
        static RegisterViewModel()
        {
            LicenseManager.Validate(typeof(RegisterViewModel));
        }

        /// <summary>
        /// Constractor for Register Form
        /// </summary>
        public RegisterViewModel()
        {
            MySettings = AppSettings.Default;
            RequestData = MySettings.RegistrationFormSettings.RequestData;
            if (StaticResources.ActiveValteviaConfig != null)
            {
                // Takes the first config property whose Alias equals the HardwareID enum name; the
                // null-conditional chain yields null when none matches, which turns into "Unknown"
                // below.
                string hardwareIdString = StaticResources.ActiveValteviaConfig.Properties.Where(p => p.Alias == PropertyType.HardwareID.ToString())?.FirstOrDefault()?.Value;
                HardwareID = hardwareIdString == null ? "Unknown" : hardwareIdString;
            }
            else HardwareID = "Unknown";
        }

        /// <summary>
        /// Each read of this property builds a new RelayCommand bound to OnLoad.
        /// </summary>
        public RelayCommand OnLoad_Command => new RelayCommand(OnLoad);
        /// <summary>
        /// init form fields (in registration form)
        /// </summary>
        public void OnLoad()
        {
            InitRequestData(GetRegistrationMode());
        }

        private void UpdateField(string str)
        {
            // Case-sensitive substring match on field names; SelectedField becomes null when no
            // field matches, and setting it raises PropertyChanged so the UI can move to that
            // field.
            SelectedField = RequestData.Where(x => x.Name.Contains(str)).FirstOrDefault();
            return;
        }
        public RelayCommand<Window> SaveRequest_Command => new RelayCommand<Window>(SaveRequest, CanSaveRequest);

        public void SaveRequest(Window view)
        {
            // Validation returns false only when hashing in ValidateRequestFormFields throws;
            // focus then moves to the first field whose name contains "RequestName".
            if (ValidateRequestFormFields() == false) { UpdateField("RequestName"); return; }
            // requires modifying menu tag property when modifying field names (Edit FormSettings)
            SaveMySettingsByFieldsData();
            // The callback closes the module form only in floating mode, passing the view so the
            // close action targets that window.
            CurrentIValteviaModul.SetCommandResult(CurrentCommand, ValteviaServiceMessages.Registration_Save_Success, ResultStatus.Info, DateTime.Now, "0", () =>
             {
                 // Close modul form.
                 if (IsFloatingMode)
                     CurrentCommand.EmitActionCommand(view, ValteviaCommands.Close);
             });
        }

        public bool CanSaveRequest(Window view)
        {
            // Only the Developer, Admin and Manager user modes enable saving; RelayCommand uses
            // this as CanExecute, so the bound control is disabled for every other mode.
            if (StaticResources.UserMode == UserMode.Developer || StaticResources.UserMode == UserMode.Admin || StaticResources.UserMode == UserMode.Manager)
                return true;
            return false;
        }

        public RelayCommand<Window> SendRequest_Command => new RelayCommand<Window>(SendRequest, CanSendRequest);
        public void SendRequest(Window view)
        {
            // Validation runs before the offline check. In offline mode the method returns
            // silently after validating, without saving settings or showing progress.
            if (ValidateRequestFormFields() == false) { UpdateField("RequestName"); return; }
            //Validation
            if (StaticResources.IsOfflineMode == true) return;
            // save registration form fields to Settings
            SaveMySettingsByFieldsData();
            ProgressMessage = "";
            // Progress is shown before the request is built and sent.
            ProgressVisibility = Visibility.Visible;
            var request = GenerateRequest();
            string requestName = GetSimpleTextValue("RequestName");
            var emailResult = SendRequestByEmail(request, requestName);

            if (emailResult == true)
            {
                string registrationMsg = "";
                // Any mode other than the three listed leaves registrationMsg as an empty string,
                // and that empty message is still reported as Success.
                switch (request.RequestMode)
                {
                    case RegistrationMode.DemoRegistration:
                        registrationMsg = ValteviaServiceMessages.DemoRequestNoKey;
                        break;
                    case RegistrationMode.LimitedRegistration:
                        registrationMsg = ValteviaServiceMessages.LimitedRequestNoKey;
                        break;
                    case RegistrationMode.FullRegistration:
                        registrationMsg = ValteviaServiceMessages.FullRequestNoKey;
                        break;
                }

                CurrentIValteviaModul.SetCommandResult(CurrentCommand, registrationMsg, ResultStatus.Success, DateTime.Now, "0");
            }
        }

        /// <summary>
        /// Always enabled, unlike saving, which is limited by user mode.
        /// </summary>
        public bool CanSendRequest(Window view)
        {
            return true;
        }

        public RelayCommand OnClose_Command => new RelayCommand(OnClose);

        public void OnClose()
        {
            // With no current command there is nothing to emit a close action on, so it completes
            // the command directly, the same way as in docked mode.
            if (CurrentCommand == null) { CompleteCommand(false, ValteviaCommands.Close, SaveCommandResults.SaveResultOnRequest); return; }
            if (IsFloatingMode == true)
                CurrentCommand.EmitActionCommand(null, ValteviaCommands.Close);
            else CompleteCommand(false, ValteviaCommands.Close, SaveCommandResults.SaveResultOnRequest);
        }

        private bool ValidateRequestFormFields()
        {
            string str = "RequestName";
            // Fuzzy lookup through CompareStringsByContaints. For example, a field named "Request
            // Name" matches, because its first three characters "Req" are the same as those of
            // "RequestName".
            var requestData = RequestData.Where(x => CompareStringsByContaints(x.Name, str)).FirstOrDefault();
            if (requestData == null)
            {
                // Used only when no field matches. It joins six SimpleStorage values with "!!!"
                // separators into one string, in a fixed order.
                string postData = SimpleStorage.EditGet("FamilyName") + "!!!" + SimpleStorage.EditGet("MachineName")
                + "!!!" + SimpleStorage.EditGet("UserName") + "!!!" + SimpleStorage.EditGet("RequestDate") + "!!!" + SimpleStorage.EditGet("RequestType") + "!!!" + SimpleStorage.EditGet("RequestDuration");
                try
                {
                    string crc = HashUtils.GetSHA256Hash(postData, Encoding.UTF8);
                    // Stores the UTF-8 SHA-256 hash of that string under the "RequestName" key in
                    // SimpleStorage.
                    SimpleStorage.EditSetOrAdd(str, crc);
                }
                catch (Exception ex)
                {
                    Logger.AddError("RegistrationForm: " + ex.Message, LogType.Operation);
                    // Hashing or storage errors are logged as operation errors, and the method
                    // reports failure.
                    return false;
                }
            }
            // When a matching field exists, the method returns true without checking its value.
            return true;
        }
        private bool SendRequestByEmail(ActivationRequest request, string fileName)
        {
            return true;
        }
        /// <summary>
        /// Returns true when the first three characters of str2 all occur among the first three of
        /// str1, in any order. It returns false at once if str1 is shorter than str2.
        /// </summary>
        private bool CompareStringsByContaints(string str1, string str2)
        {
            if (str1.Length < str2.Length) return false;
            List<char> d = new List<char>();
            int i = 1;
            // i starts at 1 and the loop breaks once it passes 3, so at most three characters are
            // taken.
            foreach (var item in str2) { d.Add(item); i++; if (i > 3) break; }
            List<char> d2 = new List<char>();
            int j = 1;
            foreach (var item2 in str1) { d2.Add(item2); j++; if (j > 3) break; }
            // Each of str2's up to three prefix characters counts if it appears anywhere in str1's
            // prefix, so the count exceeds 2 only when all three match. For example, "Notes"
            // against "RequestName" never reaches here, because 5 is less than 11.
            if (d.Where(c => d2.Contains(c)).Count() > 2) return true;
            return false;
        }
        private void InitRequestData(RegistrationMode mode)
        {
            // Every lookup below reassigns SelectedField, raising PropertyChanged each time.
            // Afterwards it holds the last field matched ("Expire Date") or null. Fields that are
            // missing from the form are skipped.
            SelectedField = null;
            string str = "Machine Name";
            SelectedField = RequestData.Where(x => x.Name.Contains(str)).FirstOrDefault();
            if (SelectedField != null) SelectedField.Value = SimpleStorage.EditGet("MachineName");
            str = "User Name";
            SelectedField = RequestData.Where(x => x.Name.Contains(str)).FirstOrDefault();
            if (SelectedField != null) SelectedField.Value = SimpleStorage.EditGet("UserName");
            str = "Domain Name";
            SelectedField = RequestData.Where(x => x.Name.Contains(str)).FirstOrDefault();
            if (SelectedField != null) SelectedField.Value = SimpleStorage.EditGet("DomainName");
            str = "Language";
            SelectedField = RequestData.Where(x => x.Name.Contains(str)).FirstOrDefault();
            if (SelectedField != null) SelectedField.Value = SimpleStorage.EditGet("OSLanguage");

            str = "Request Date";
            SelectedField = RequestData.Where(x => x.Name.Contains(str)).FirstOrDefault();
            // DateTime.Now.ToString() formats with the current culture.
            if (SelectedField != null) SelectedField.Value = DateTime.Now.ToString();

            str = "Request Type";
            SelectedField = RequestData.Where(x => x.Name.Contains(str)).FirstOrDefault();
            // The mode is written as its enum name.
            if (SelectedField != null) SelectedField.Value = mode.ToString();

            str = "Request Duration";
            SelectedField = RequestData.Where(x => x.Name.Contains(str)).FirstOrDefault();
            if (SelectedField != null) SelectedField.Value = StaticResources.OperationData.RegistrationData.Duration.ToString();

            str = "Expire Date";
            SelectedField = RequestData.Where(x => x.Name.Contains(str)).FirstOrDefault();
            if (SelectedField != null) SelectedField.Value = StaticResources.OperationData.RegistrationData.RequestExpireDate.ToString();

        }
        /// <summary>
        /// Persists MySettings as it stands; no field values are copied into the settings here.
        /// </summary>
        private void SaveMySettingsByFieldsData()
        {
            MySettings.Save();
            return;
        }
        private Field GetFieldByKey(string str)
        {
            // Returns null when no field name contains str. GenerateRequest reads .Value straight
            // from the result, so it needs "Notes" and "Request Comments" fields to be present.
            Field selectedField = RequestData.Where(x => x.Name.Contains(str)).FirstOrDefault();
            return selectedField;
        }
        private ActivationRequest GenerateRequest()
        {
            ActivationRequest request = new ActivationRequest();
            request.Notes = GetFieldByKey("Notes").Value;
            request.IsRequired = true;
            request.RegisterTime = DateTime.Now;
            // The mode comes from StaticResources, not from the mode that OnLoad used to fill
            // "Request Type".
            request.RequestMode = StaticResources.GetUserSelectedRegistrationMode();
            request.RequestFiles = new List<GenericFileInfo>();
            var requestData = RequestData.Where(x => CompareStringsByContaints(x.Name, "RequestName")).FirstOrDefault();
            // The request's HardwareID is taken from the value of the fuzzy-matched RequestName
            // field, not from the HardwareID property. It requires such a field to exist.
            request.HardwareID = requestData.Value;
            request.Comments = GetFieldByKey("Request Comments").Value;
            request.ActKeyId = StaticResources.UserActivationKey?.Id;
            // Serializes only non-editable fields, leaving out "Registration Status" and "Hardware
            // ID", and attaches them as one base64-flagged file.
            var parcedFields = XMLPacker.SerializeSettings(RequestData.Where(x => x.IsEditable == false && x.Name != "Registration Status" && x.Name != "Hardware ID").ToList());
            GenericFileInfo fileinfo = new GenericFileInfo();
            fileinfo.IsBase64String = true;
            fileinfo.FileName = "UserFields.valtevia";
            // When serialization reports errors, FilePath is replaced with the result of
            // MachineDataUtils.GetError(), and that result becomes the attachment content.
            if (parcedFields.Errors.Count > 0) parcedFields.FilePath = MachineDataUtils.GetError();
            fileinfo.StringContent = parcedFields.FilePath;
            request.RequestFiles.Add(fileinfo);
            return request;
        }
        /// <summary>
        /// Same save flow as SaveRequest, except that the result goes through
        /// StaticResources.OperationData and the floating-mode close is emitted directly, not from
        /// a callback.
        /// </summary>
        private void SaveRequest_Execute(Window e)
        {

            if (!ValidateRequestFormFields()) { return; }
            // save settings
            SaveMySettingsByFieldsData();
            //service
            StaticResources.OperationData.SetCommandResult(ValteviaServiceMessages.Registration_Save_Success, ResultStatus.Info);
            // close modul form.
            if (IsFloatingMode == true)
                CurrentCommand.EmitActionCommand(e, ValteviaCommands.Close);
        }

        /// <summary>
        /// Always true, so the custom title bar Save button stays enabled.
        /// </summary>
        private bool CanSaveRequest_Exe(Window g)
        {
            return true; // CustomTitlebar Save Button (Show/Hide)
        }

        /// <summary>
        /// Unlike SendRequest, this checks offline mode before validating, reads the name through
        /// CurrentCommand and reports the generic SendRequestSuccess message.
        /// </summary>
        private void SendRequest_Execute(Window e)
        {
            //Validation
            if (StaticResources.IsOfflineMode == true) return;
            if (!ValidateRequestFormFields()) { return; }
            // save registration form fields to Settings
            SaveMySettingsByFieldsData();

            ProgressMessage = "";
            ProgressVisibility = Visibility.Visible;
            var request = GenerateRequest();
            string requestName = CurrentCommand.GetTextFieldValue("RequestName");
            var emailResult = SendRequestByEmail(request, requestName);
            if (emailResult == true)
            {
                StaticResources.OperationData.SetCommandResult(ValteviaServiceMessages.SendRequestSuccess, ResultStatus.Success);
            }
        }

        /// <summary>
        /// Always true, so the send button stays enabled.
        /// </summary>
        private bool CanSendRequest_Exe(Window g)
        {
            return true; // SendRequestButton (Show/Hide)
        }
    }
    /// <summary>
    /// Holds only a notifying Title, behind the same one-time license check as RegisterViewModel.
    /// </summary>
    [LicenseProvider(typeof(LicenseKeyProvider))]
    public class TestViewVM : ToolBase
    {
        string _title;

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyRaised("Title");
            }
        }

        static TestViewVM()
        {
            // A failed license check here makes TestViewVM fail to initialize at first use.
            LicenseManager.Validate(typeof(TestViewVM));
        }
    }
}
