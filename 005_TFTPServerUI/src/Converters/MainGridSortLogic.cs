/*
 * Orders TFTP session rows by the column a data grid is being sorted on. The constructor reads the
 * column's SortMemberPath once and picks a comparison lambda. It folds the sort direction into
 * that lambda as a sign of 1 or -1. Compare only casts both objects to ITFTPSession and calls the
 * stored lambda. The progress-time comparisons read DateTime.Now on every call, so their order can
 * change from one sort to the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using TFTPServer.Foundation.Definitions;

namespace TFTPServer.UI.Converters
{
    [Localizable(false)]
    internal class MainGridSortLogic : IComparer
    {
        public delegate int SortDelegate(ITFTPSession arg1, ITFTPSession arg2);

        /// <summary>
        /// Set once in the constructor, where every case either assigns it or throws, so Compare
        /// never finds it null.
        /// </summary>
        private SortDelegate _compare;

        public MainGridSortLogic(ListSortDirection direction, DataGridColumn column)
        {
            // Multiplying a result by -1 reverses the order: 3 against 5 gives -1 ascending and 1
            // descending.
            var sign = direction == ListSortDirection.Ascending ? 1 : -1;

            // Matching is on exact strings, so a column with any other SortMemberPath throws and
            // no comparer is built.
            switch (column.SortMemberPath)
            {
                case "SessionType":
                    _compare = (x, y) => CompareStatuses(x, y) * sign;
                    break;
                case "Client":
                    _compare = (x, y) => GetIPAddressAndPort(x).CompareTo(GetIPAddressAndPort(y)) * sign;
                    break;
                case "FileName":
                    _compare = (x, y) => x.FileName.CompareTo(y.FileName) * sign;
                    break;
                case "FileSize":
                    _compare = (x, y) => x.FileSize.CompareTo(y.FileSize) * sign;
                    break;
                case "Progress":
                    _compare = (x, y) => CompareProcessed(x, y) * sign;
                    break;
                case "Speed":
                    _compare = (x, y) => CompareSpeed(x, y) * sign;
                    break;
                case "RemainingTime":
                    _compare = (x, y) => CompareRemain(x, y) * sign;
                    break;
                default:
                    throw new ApplicationException("Undefined column to sort");
            }
        }


        /// <summary>
        /// A zero-size session is ranked by elapsed time since its start instead of by the helper's
        /// estimate, and a pair where either session has no start time counts as equal.
        /// </summary>
        private int CompareRemain(ITFTPSession x, ITFTPSession y)
        {
            if (x.StartedTime != null && y.StartedTime != null)
            {
                var first = x.FileSize == 0
                              ? DateTime.Now - x.StartedTime.Value
                              : ConvertersHelper.GetRemainTime(x.StartedTime, x.FileSize, x.Processed);

                var second = y.FileSize == 0
                              ? DateTime.Now - y.StartedTime.Value
                              : ConvertersHelper.GetRemainTime(y.StartedTime, y.FileSize, y.Processed);
                return first.CompareTo(second);
            }
            return 0;
        }

        /// <summary>
        /// Both speeds are measured up to the current moment, and unstarted sessions compare as
        /// equal.
        /// </summary>
        private int CompareSpeed(ITFTPSession x, ITFTPSession y)
        {
            if (x.StartedTime != null && y.StartedTime != null)
            {
                var first = ConvertersHelper.GetSpeed(x.StartedTime.Value,DateTime.Now,x.Processed);
                var second = ConvertersHelper.GetSpeed(y.StartedTime.Value, DateTime.Now, y.Processed);
                return first.CompareTo(second);
            }
            else return 0;
        }

        /// <summary>
        /// Compares the fraction done, with zero size counted as 0 to avoid dividing by zero: 50 of
        /// 200 bytes gives 0.25.
        /// </summary>
        private int CompareProcessed(ITFTPSession x, ITFTPSession y)
        {
            var first = x.FileSize > 0 ? ((double)x.Processed/x.FileSize) : 0;
            var second = y.FileSize > 0 ? ((double)y.Processed/y.FileSize) : 0;
            return first.CompareTo(second);
        }

        public int Compare(object x, object y)
        {
            return _compare((ITFTPSession)x, (ITFTPSession)y);
        }

        /// <summary>
        /// Ascending order puts Receive before Send, and sessions of the same type compare as
        /// equal.
        /// </summary>
        private int CompareStatuses(ITFTPSession first, ITFTPSession second)
        {

            if (first.SessionType == TFTPSessionType.Receive && second.SessionType == TFTPSessionType.Send)
                return -1;
            if (first.SessionType == TFTPSessionType.Send && second.SessionType == TFTPSessionType.Receive)
                return 1;
            return 0;
        }

        private string GetIPAddressAndPort(ITFTPSession session)
        {
            return string.Format("{0}:{1}", session.IpAddress, session.PortNumber);
        }

    }


}
