/*
 * Models one row of a requirement list: either a title row with a fixed caption, or a check row
 * whose display name comes from StringTranslator using its CheckItemEnum. A check row's Result
 * text starts as the "checking" string. The first time Result is read, the row hands itself to
 * CheckManager.Instance.AddCheckRequire. When SetResult is later called, it moves onto the UI
 * dispatcher, stores the outcome and a green or red brush, raises PropertyChanged for Result and
 * ResultBrush, marks the row finished and then calls CheckFinishEvent.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace UHDBDCheckTool
{
    public class CheckItem : INotifyPropertyChanged
    {
        #region CheckFinishEventHandle

        public delegate void CheckFinishEventHandler();
        /// <summary>
        /// This is a plain public delegate field, not an event, so assigning it replaces any
        /// earlier handler. It is called on the dispatcher thread once the result has been stored.
        /// </summary>
        public CheckFinishEventHandler CheckFinishEvent = null;
        #endregion
        #region OnPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion
        #region Variable
        private bool _isTitle = false;
        /// <summary>
        /// Makes sure GetResult asks CheckManager for a check at most once per instance.
        /// </summary>
        private bool _isChecked = false;
        private string _title = string.Empty;
        private CheckItemEnum _type = CheckItemEnum.None;
        private SolidColorBrush _resultBrush = null;
        /// <summary>
        /// Holds the "checking" text from construction until SetResult replaces it with the success
        /// or failure text.
        /// </summary>
        public string _checkResult = StringTranslator.GetString("CheckResult_Checking");
        private bool _bResult = false;
        /// <summary>
        /// Becomes true only inside SetResult's dispatcher callback and never goes back to false.
        /// </summary>
        private bool _checkFinish = false;
        #endregion
        #region Construction
        public CheckItem(bool isTitle, CheckItemEnum type, string title)
        {
            _isTitle = isTitle;
            _type = type;
            _title = title;
        }
        #endregion
        #region Propertys
        /// <summary>
        /// Leaves _title empty, which suits check rows, because GetNameByType ignores _title when
        /// IsTitle is false.
        /// </summary>
        public CheckItem(bool isTitle, CheckItemEnum type)
        {
            _isTitle = isTitle;
            _type = type;
        }
        public bool IsTitle
        {
            get { return _isTitle; }
        }
        //Combobox need propertys
        public bool IsVisible
        {
            // Title rows are always visible; check rows are visible unless their type is None.
            get { return IsTitle || !(_type == CheckItemEnum.None); }
        }
        public CheckItemEnum Type
        {
            get { return _type;}
        }
        public SolidColorBrush ResultBrush
        {
            // Until SetResult assigns a colour, the default brush is looked up from the
            // application resources. If the resource is not a SolidColorBrush, `as` gives null and
            // the lookup repeats on every get.
            get
            {
                //Lazy proxy utility
                if (_resultBrush == null)
                {
                    //Default
                    _resultBrush = Application.Current.FindResource(@"Skin05_TextColor_Normal") as SolidColorBrush;
                }
                return _resultBrush;
            }
        }
        public bool BResult
        {
            get { return _bResult; }
        }
        public bool CheckFinish
        {
            get { return _checkFinish; }
        }
        //Display
        public string Name
        {
            get
            {
                return GetNameByType();
            }
        }
        //Display
        public string Result
        {
            get
            {
                return GetResult();
            }
        }
        #endregion
        #region Title&Type
        private String GetNameByType()
        {
            if (IsTitle)
            {
                return _title;
            }
            else
            {
                switch (_type)
                {
                    case CheckItemEnum.SGX:
                        return StringTranslator.GetString("CheckItemName_SGX");
                    case CheckItemEnum.DXVA_BD:
                        return StringTranslator.GetString("CheckItemName_DXVA_BD");
                    case CheckItemEnum.DXVA_BD3D:
                        return StringTranslator.GetString("CheckItemName_DXVA_BD3D");
                    case CheckItemEnum.DXVA_UHDBD:
                        return StringTranslator.GetString("CheckItemName_DXVA_UHDBD");
                    case CheckItemEnum.HDCP_BD:
                        return StringTranslator.GetString("CheckItemName_HDCP_BD");
                    case CheckItemEnum.HDCP_UHDBD:
                        return StringTranslator.GetString("CheckItemName_HDCP_UHDBD");
                    case CheckItemEnum.PAVP_UHDBD:
                        return StringTranslator.GetString("CheckItemName_PAVP_UHDBD");
                    case CheckItemEnum.HDR:
                        return StringTranslator.GetString("CheckItemName_HDR");
                    case CheckItemEnum.Win7OrGreater:
                        return StringTranslator.GetString("CheckItemName_Win7OrGreater");
                    case CheckItemEnum.Win10OrGreater:
                        return StringTranslator.GetString("CheckItemName_Win10OrGreater");
                    default:
                        // Builds the key the same way the listed cases spell it out, so
                        // UHDBDDrive, for example, looks up "CheckItemName_UHDBDDrive".
                        return StringTranslator.GetString("CheckItemName_" + _type.ToString());
                }
            }
        }
        #endregion
        #region GetResult
        private string GetResult()
        {
            //Title always Result
            if (IsTitle)
            {
                // Title rows never request a check, so SetResult is not needed for them.
                return StringTranslator.GetString("CheckResult_Result");
            }

            //request first time check
            if (!_isChecked)
            {
                // Because this happens inside a property getter, the first read by a binding is
                // what starts the check. _isChecked is set afterwards, so later reads just return
                // the cached text.
                CheckManager.Instance.AddCheckRequire(this);
            }
            _isChecked = true;
            return _checkResult;
        }
        #endregion
        public void SetResult(bool result)
        {
            // BeginInvoke lets callers on any thread report a result. The fields are not updated
            // when SetResult returns; they change later on the UI thread.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                _bResult = result;
                _checkResult = result ? StringTranslator.GetString("CheckResult_Success") : StringTranslator.GetString("CheckResult_Failed");
                if (result)
                {
                    _resultBrush = new SolidColorBrush(Colors.Green);
                }
                else
                {
                    _resultBrush = new SolidColorBrush(Colors.Red);
                }
                OnPropertyChanged("Result");
                OnPropertyChanged("ResultBrush");
                // _checkFinish is set before CheckFinishEvent runs, so a handler that rescans the
                // list (such as the control's RefreshCheckResult) sees this row as finished.
                _checkFinish = true;
                if (CheckFinishEvent != null)
                {
                    CheckFinishEvent();
                }
            }));
        }
    }
}
