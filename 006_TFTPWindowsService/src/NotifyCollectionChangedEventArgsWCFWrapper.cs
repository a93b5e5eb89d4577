/*
 * Turns a NotifyCollectionChangedEventArgs into a data contract that WCF can serialise, so changes
 * to the session collection can be sent to a client. The action enum is stored as its name string.
 * Each added or removed item that is an ITFTPSession is copied into a TFTPSessionWCFWrapper, and
 * other items are skipped. The starting indexes are copied unchanged.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Runtime.Serialization;
using System.Collections.Specialized;
using TFTPServer.Foundation.Definitions;

namespace TFTPWindowsService
{
    /// <summary>
    /// Copy of NotifyCollectionChangedEventArgs class with WCF attributes
    /// </summary>
    [DataContract]
    public class NotifyCollectionChangedEventArgsWCFWrapper
    {
        /// <summary>
        /// Constructor, creating metadata by handling not serializable objects
        /// </summary>
        public NotifyCollectionChangedEventArgsWCFWrapper(NotifyCollectionChangedEventArgs eventArgs)
        {
            // Stored by name, for example NotifyCollectionChangedAction.Remove becomes "Remove".
            this.Action = eventArgs.Action.ToString();

            // Both lists are always created, even when the event carries no items, as with Reset,
            // so receivers get an empty list instead of null.
            NewItems = new List<TFTPSessionWCFWrapper>();
            if (eventArgs.NewItems != null && eventArgs.NewItems.Count > 0)
            {
                foreach (object obj in eventArgs.NewItems)
                {
                    // Items of any other type are dropped, so a list can be shorter than the
                    // event's. For example, two added sessions plus one other object give two
                    // entries.
                    if (obj is ITFTPSession)
                    {
                        NewItems.Add(new TFTPSessionWCFWrapper((ITFTPSession)obj));
                    }                
                }                
            }

            OldItems = new List<TFTPSessionWCFWrapper>();
            if (eventArgs.OldItems != null && eventArgs.OldItems.Count > 0)
            {
                foreach (object obj in eventArgs.OldItems)
                {
                    if (obj is ITFTPSession)
                    {
                        OldItems.Add(new TFTPSessionWCFWrapper((ITFTPSession)obj));
                    }
                }
            }

            // Copied as is; the event uses -1 when no index is known.
            this.NewStartingIndex = eventArgs.NewStartingIndex;

            this.OldStartingIndex = eventArgs.OldStartingIndex;
        }

        /// <summary>
        /// Action, preformed on collection
        /// </summary>
        [DataMember]
        public string Action { get; private set; }

        /// <summary>
        /// Items added to collection
        /// </summary>
        [DataMember]
        public IList<TFTPSessionWCFWrapper> NewItems { get; private set; }

        /// <summary>
        /// Items the event lists as old, for example removed or replaced ones, copied the same way
        /// as NewItems.
        /// </summary>
        [DataMember]
        public IList<TFTPSessionWCFWrapper> OldItems { get; private set; }

        /// <summary>
        /// New item index
        /// </summary>
        [DataMember]
        public int NewStartingIndex { get; private set; }

        /// <summary>
        /// Old item index
        /// </summary>
        [DataMember]
        public int OldStartingIndex { get; private set; }
    }
}
