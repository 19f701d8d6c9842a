/*
 * A bindable model of a tip-close message. Each property setter stores its value and then raises
 * PropertyChanged with that property's name. CopyFromTipsCloseUpdate_IPC fills all five properties
 * from a ConstDefine.TipsCloseUpdate_IPC in the order ID, Guid, Timestamp, UpdateType, GuidDes,
 * raising one notification per property.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MessageTips.Messages
{
    public class CloseTipsMessage : INotifyPropertyChanged
    {
        private int iD;
        private string guid;
        private long timestamp;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null-conditional invoke makes raising with no subscribers a no-op.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public int ID
        {
            get => this.iD;
            set
            {
                this.iD = value;
                this.OnPropertyChanged("ID");
            }
        }

        public string Guid
        {
            get => this.guid;
            set
            {
                this.guid = value;
                this.OnPropertyChanged("Guid");
            }
        }

        public long Timestamp
        {
            get => this.timestamp;
            set
            {
                this.timestamp = value;
                this.OnPropertyChanged("Timestamp");
            }
        }

        private ConstDefine.UPDATE_TYPE updateType;

        public ConstDefine.UPDATE_TYPE UpdateType
        {
            get => updateType;
            set
            {
                updateType = value;
                OnPropertyChanged("UpdateType");
            }
        }

        private string guidDes;

        public string GuidDes
        {
            get => guidDes;
            set
            {
                guidDes = value;
                OnPropertyChanged("GuidDes");
            }
        }

        /// <summary>
        /// Assigns through the setters rather than the fields, so each copy raises five
        /// notifications, even for values that did not change, because the setters never compare
        /// old and new values.
        /// </summary>
        public void CopyFromTipsCloseUpdate_IPC(ConstDefine.TipsCloseUpdate_IPC message)
        {
            ID = message.ID;
            Guid = message.Guid;
            Timestamp = message.Timestamp;
            UpdateType = message.UpdateType;
            GuidDes = message.GuidDes;
        }
    }
}
