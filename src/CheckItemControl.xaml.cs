/*
 * Shows the requirement rows for the selected disc type and a combined verdict. Setting CurItem
 * picks one of three nested lists, and RefreshCheckList rebuilds the shared ObservableCollection
 * in place. Each inner list gets a fresh title row followed by its check rows. Rows of a matching
 * type are moved instead of recreated, so results already obtained are kept, and leftover rows are
 * trimmed. New rows report back through OnItemCheckFinish, which recomputes CheckResult from the
 * first group only. The return button sends None through SelectItemEvent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace UHDBDCheckTool
{
    /// <summary>
    /// CheckItemControl.xaml 的交互逻辑
    /// </summary>
    public partial class CheckItemControl : UserControl , INotifyPropertyChanged
    {
        /// <summary>
        /// Public delegate field; the return button calls it with CheckItemControlEnum.None.
        /// </summary>
        public SelectItemEventHandle SelectItemEvent = null;
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #region Variable
        private ObservableCollection<CheckItem> _checkList = new ObservableCollection<CheckItem>();
        private CheckItemControlEnum _curItem = CheckItemControlEnum.None;
        private string _checkResult = string.Empty;
        //List which list should check
        private List<List<CheckItemEnum>> _UltraCheckList = new List<List<CheckItemEnum>>()
        {
            new List<CheckItemEnum>()
            {
                 // Group 0 is shown under the minimum-requirements title and group 1 (HDR only)
                 // under the recommended title; RefreshCheckList chooses these by list index.
                 CheckItemEnum.UHDBDDrive,
                 CheckItemEnum.Win10OrGreater,
                 CheckItemEnum.Above2GRAM,
                 CheckItemEnum.SGX,
                 CheckItemEnum.DXVA_UHDBD,
                 CheckItemEnum.HDCP_UHDBD,
                 CheckItemEnum.PAVP_UHDBD,
                 CheckItemEnum.MediaPlayer
            },
            new List<CheckItemEnum>()
            {
                 CheckItemEnum.HDR
            }
        };
        /// <summary>
        /// A single group, so only a minimum-requirements title is produced.
        /// </summary>
        private List<List<CheckItemEnum>> _bCheckList = new List<List<CheckItemEnum>>()
        {
            new List<CheckItemEnum>()
            {
                 CheckItemEnum.BDDrive,
                 CheckItemEnum.Win7OrGreater,
                 CheckItemEnum.Above1GRAM,
                 CheckItemEnum.DXVA_BD,
                 CheckItemEnum.HDCP_BD,
                 CheckItemEnum.MediaPlayer
            }
        };
        /// <summary>
        /// Differs from the Blu-ray list by _3DMonitor and DXVA_BD3D. When switching between the
        /// two, the shared types are reused.
        /// </summary>
        private List<List<CheckItemEnum>> _3DCheckList = new List<List<CheckItemEnum>>()
        {
            new List<CheckItemEnum>()
            {
                 CheckItemEnum.BDDrive,
                 CheckItemEnum._3DMonitor,
                 CheckItemEnum.Win7OrGreater,
                 CheckItemEnum.Above1GRAM,
                 CheckItemEnum.DXVA_BD3D,
                 CheckItemEnum.HDCP_BD,
                 CheckItemEnum.MediaPlayer
            }
        };
        #endregion
        #region Construction
        public CheckItemControl()
        {
            InitializeComponent();
        }
        public CheckItemControlEnum CurItem
        {
            get { return _curItem; }
            // Nothing happens when the value is unchanged. A value not in the switch (such as
            // None) leaves the rows as they are, but the verdict is still recomputed.
            set
            { 
                //refresh list when set
                if (_curItem != value)
                {
                    _curItem = value;
                    switch (_curItem)
                    {
                        //refresh
                        case CheckItemControlEnum.Ultra_HD:
                            {
                                RefreshCheckList(_UltraCheckList);
                                break;
                            }
                        case CheckItemControlEnum.B:
                            {
                                RefreshCheckList(_bCheckList);
                                break;
                            }
                        case CheckItemControlEnum._3D:
                            {
                                RefreshCheckList(_3DCheckList);
                                break;
                            }
                    }
                    // Runs after the rebuild because reused rows may already be finished, and
                    // their results count at once.
                    RefreshCheckResult();
                }
            }
        }
        #endregion
        #region Propertys
        public ObservableCollection<CheckItem> CheckList
        {
            get { return _checkList; }
        }
        #endregion
        #region List
        private void RefreshCheckList(List<List<CheckItemEnum>> lists)
        {
            // Position where the next row goes across all groups; after the loop it equals the
            // number of rows the new selection needs.
            int checkIndex = 0;
            foreach (var eachList in lists)
            {
                //每一次比较的中间间隔结构
                int eachListIndex = lists.IndexOf(eachList);
                string title = string.Empty;
                if (eachListIndex == 1)
                {
                    title = StringTranslator.GetString("CheckItemName_RecommendedRequirements_Title");
                }
                else
                {
                    title = StringTranslator.GetString("CheckItemName_MinimumRequirements_Title");
                }
                AddList(eachList, title, ref checkIndex);
            }
            //RemoveExcess
            while (_checkList.Count > checkIndex)
            {
                // Removes rows from the previous selection that were not reused, including its old
                // title rows. For example, after Ultra HD (11 rows) changes to Blu-ray, rows from
                // index 7 onwards are removed until 7 remain.
                _checkList.RemoveAt(checkIndex);
            }
            // CurItemName depends on CurItem but is only announced here, so it is not updated when
            // the switch matches no list.
            OnPropertyChanged("CurItemName");
        }
        //比对俩个list，并改变指针的位置
        private void AddList(List<CheckItemEnum> list, string title, ref int checkIndex)
        {
            //the first item title
            _checkList.Insert(checkIndex, new CheckItem(true, CheckItemEnum.None, title));
            // Title rows are always new and never matched, because the search below compares
            // against non-None types while titles have type None.
            checkIndex++;
            for (int i = 0; i < list.Count; i++)
            {
                // The search starts at checkIndex, so rows already placed in this rebuild are not
                // taken again. For example, going from Blu-ray to 3D finds BDDrive at index 2
                // (behind the new title) and moves it to index 1.
                CheckItem overlapping = null;
                //先找出重叠部分，然后把重叠部分放到该到的地方
                for (int j = checkIndex; j < _checkList.Count; j++)
                {
                    //这里的逻辑是假定对方的索引不能比自己小，也就是自己排在前面
                    if (_checkList[j].Type == list[i])
                    {
                        overlapping = _checkList[j];
                        break;
                    }
                }
                if (overlapping == null)
                {
                    //无重叠项，直接插入一个新的即可
                    _checkList.Insert(checkIndex, new CheckItem(false, list[i])
                    {
                        CheckFinishEvent = OnItemCheckFinish
                    });
                }
                else
                {
                    //有重叠项，将该重叠项移动到该放的位置
                    _checkList.Move(_checkList.IndexOf(overlapping), checkIndex);
                }
                checkIndex++;
            }
        }
        #endregion
        private void RetButton_Click(object sender, RoutedEventArgs e)
        {
            if(SelectItemEvent != null)
            {
                // Asks the owner to go back to the selector.
                SelectItemEvent(CheckItemControlEnum.None);
            }
        }
        private string GetCurItemName()
        {
            switch (CurItem)
            {
                case CheckItemControlEnum.Ultra_HD:
                    return StringTranslator.GetString("CheckItem_ReportNmae_Ultra");
                case CheckItemControlEnum.B:
                    return StringTranslator.GetString("CheckItem_ReportNmae_Bluray");
                case CheckItemControlEnum._3D:
                    return StringTranslator.GetString("CheckItem_ReportNmae_Bluray3D");
                default:
                    return string.Empty;
            }
        }
        public string CurItemName
        {
            get
            {
                // With CurItem None, the format argument is the empty string.
                return string.Format(StringTranslator.GetString("CheckItem_ReportNmae"), GetCurItemName());
            }
        }
        public string CheckResult
        {
            get
            {
                return _checkResult;
            }
        }
        private void OnItemCheckFinish()
        {
            RefreshCheckResult();
        }
        private void RefreshCheckResult()
        {
            // Scans from index 1 up to the next title, so only the first group decides the
            // verdict; in Ultra HD, HDR does not count. The scan stops at the first unfinished row
            // and shows "checking". Otherwise BResult is the AND of all results, so one failed row
            // gives the failure text. With no check rows after the title the loop never runs and
            // the success text is produced.
            bool Finish = true;
            bool BResult = true;
            //首部是title，所以1开始
            for (int i = 1; i < _checkList.Count; i++)
            {
                var item = _checkList[i];
                if (item.IsTitle)
                {
                    break;
                }
                if (item.CheckFinish == false)
                {
                    Finish = false;
                    break;
                }
                BResult &= item.BResult;
            }
            if (Finish)
            {
                _checkResult = BResult ? string.Format(StringTranslator.GetString("Total_CheckResult_Success"), GetCurItemName()) : string.Format(StringTranslator.GetString("Total_CheckResult_Failed"), GetCurItemName());
            }
            else
            {
                _checkResult = StringTranslator.GetString("Total_CheckResult_Checking");
            }
            OnPropertyChanged("CheckResult");
        }
    }
}
