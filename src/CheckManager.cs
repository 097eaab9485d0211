/*
 * Runs requested checks one at a time on a single background thread and caches their outcomes by
 * item type. Constructing the manager also makes it the static Instance; callers then call Start
 * and queue items with AddCheckRequire. The worker takes items in FIFO order, calls the native
 * Check export, stores the bool, and reports it through SetResult. ShutDown asks the worker loop
 * to stop and blocks until it has left. The result dictionary and the request list are shared
 * between the calling threads and the worker, and each is only touched under its own lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Runtime.InteropServices;

namespace UHDBDCheckTool
{
    public class CheckManager
    {
        /// <summary>
        /// _isShutDown is set by ShutDown and polled by the worker. _isLeave is set by the worker
        /// once its loop ends, and ShutDown waits on it.
        /// </summary>
        private bool _isShutDown = false;
        private bool _isLeave = false;

        static CheckManager _instance = null;

        [DllImport("CheckTool.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        static extern int Check(int type);
        /// <summary>
        /// The thread runs the static WorkThread, which receives this manager as its start argument
        /// from Start. A Thread cannot be started twice, so Start works only once.
        /// </summary>
        Thread _worker = new Thread(WorkThread);

        List<CheckItem> _requireItems = new List<CheckItem>();

        Dictionary<CheckItemEnum, bool> _results = new Dictionary<CheckItemEnum, bool>();

        public CheckManager()
        {
            _instance = this;
        }

        public void Start()
        {
            _worker.Start(this);
        }

        public void ShutDown()
        {
            _isShutDown = true;
            // Polls every 100 ms. If Start was never called, the worker never sets _isLeave and
            // this loop does not return.
            while (!_isLeave)
            {
                Thread.Sleep(100);
            }
        }

        public void AddCheckRequire(CheckItem item)
        {
            lock(_results)
            {
                // A type that already has a cached result is answered at once on the calling
                // thread, so SetResult may run here rather than on the worker.
                if(_results.ContainsKey(item.Type))
                {
                    item.SetResult(_results[item.Type]);
                    return;
                }
            }

            lock (_requireItems)
            {
                _requireItems.Add(item);
            }
        }

        static void WorkThread(object obj)
        {
            CheckManager manager = obj as CheckManager;
            manager.Work();
        }

        private void Work()
        {
            while (!_isShutDown)
            {
                CheckItem item = null;
                lock (_requireItems)
                {
                    if (_requireItems.Count > 0)
                    {
                        item = _requireItems[0];
                        _requireItems.RemoveAt(0);
                    }
                }

                if (item != null)
                {
                    CheckItem(item);
                }
                else
                {
                    // With an empty queue the worker sleeps 100 ms, so a new item can wait about
                    // that long before it is picked up.
                    Thread.Sleep(100);
                }
            }
            _isLeave = true;
        }

        private void CheckItem(CheckItem item)
        {
            bool ret = false;
            lock(_results)
            {
                // Checked again because several items of the same type can be queued before the
                // first is resolved; only the first of them reaches the native call.
                if(_results.ContainsKey(item.Type))
                {
                    ret = _results[item.Type];
                    item.SetResult(ret);
                    return;
                }
            }

            // CheckItemEnum.None skips the native call, is never cached, and is reported as false.
            if (item.Type != CheckItemEnum.None)
            {
                // The enum value is passed as the native check type. Only a return of exactly 1
                // counts as success, so 0 or 2 both give false.
                ret = Check((int)item.Type) == 1;
                lock (_results)
                {
                    _results[item.Type] = ret;
                }
            }

            item.SetResult(ret);
        }

        public static CheckManager Instance
        {
            get
            {
                return _instance;
            }
        }
    }
}
