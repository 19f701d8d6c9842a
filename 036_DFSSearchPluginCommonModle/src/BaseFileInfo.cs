/*
 * Holds one search result as a WPF-bindable object. Each property setter stores its value and then
 * raises PropertyChanged with that property's name, even when the value is unchanged. This lets
 * bound views refresh on every assignment. Two flags, IsOpen and IsHShareVisible, start out true.
 * DeepCopy builds a detached instance that carries only part of the state.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using FenlaNor.ProgramType;

namespace DFSSearchPluginCommonModle
{
    /// <summary>
    /// Implements INotifyPropertyChanged so the UI can bind to any property here and pick up later
    /// assignments.
    /// </summary>
    public class BaseFileInfo : INotifyPropertyChanged
    {
        public string FileName
        {
            get { return fileName; }
            set
            {
                fileName = value;
                NotifyPropertyChanged();
            }
        }

        public bool IsOpen {
            get => isOpen;
            set
            {
                isOpen = value;
                NotifyPropertyChanged();
            }
        }

        public string FilePath
        {
            get { return filePath; }
            set
            {
                filePath = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// An unset instance reports LOCAL, because the field's default is the enum value 0.
        /// </summary>
        public PluginDeviceType DeviceType
        {
            get { return deviceType; }
            set
            {
                deviceType = value;
                NotifyPropertyChanged();
            }
        }

        public string FileSize
        {
            get { return fileSize; }
            set
            {
                fileSize = value;
                NotifyPropertyChanged();
            }
        }

        public string ModifiedTime
        {
            get { return modifiedTime; }
            set
            {
                modifiedTime = value;
                NotifyPropertyChanged();
            }
        }

        public string UpdateStatus
        {
            get { return updateStatus; }
            set
            {
                updateStatus = value;
                NotifyPropertyChanged();
            }
        }

        public float Score
        {
            get { return score; }
            set
            {
                score = value;
                NotifyPropertyChanged();
            }
        }

        public int DocId
        {
            get { return docId; }
            set
            {
                docId = value;
                NotifyPropertyChanged();
            }
        }

        public bool IsBestMatch
        {
            get { return isBestMatch; }
            set
            {
                isBestMatch = value;
                NotifyPropertyChanged();
            }
        }

        public string PluginName
        {
            get { return pluginName; }
            set
            {
                pluginName = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The field's default is Visibility.Visible, which is enum value 0, so the tag counts as
        /// visible until something assigns a value.
        /// </summary>
        public Visibility TagVisibility
        {
            get { return tagVisibility; }
            set
            {
                tagVisibility = value;
                NotifyPropertyChanged();
            }
        }

        public string TagContent
        {
            get { return tagContent; }
            set
            {
                tagContent = value;
                NotifyPropertyChanged();
            }
        }

        public ImageSource Image
        {
            get { return image; }
            set
            {
                image = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// An unset instance reports PluginType.All, because the field's default is the enum value
        /// 0.
        /// </summary>
        public PluginType Type
        {
            get { return type; }
            set
            {
                type = value;
                NotifyPropertyChanged();
            }
        }

        public ProgramTypeEnum ProgramType
        {
            get { return programtype; }
            set
            {
                programtype = value;
                NotifyPropertyChanged();
            }
        }

        public string ProgramID
        {
            get { return programId; }
            set
            {
                programId = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Stores the ProcessStartInfo reference that is passed in, so later changes to that object
        /// show through this property without raising a notification.
        /// </summary>
        public ProcessStartInfo RunPath
        {
            get { return runPath; }
            set
            {
                runPath = value;
                NotifyPropertyChanged();
            }
        }

        public bool IsHShareVisible
        {
            get => isHShareVisible;
            set
            {
                isHShareVisible = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Raised only through NotifyPropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the name of the calling property, so a setter that passes no
        /// argument reports its own name. The null-conditional call makes this a no-op when no
        /// handler is attached.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Copies only FileName, FilePath, FileSize, ModifiedTime, Score, IsBestMatch, Type,
        /// IsOpen, DeviceType and IsHShareVisible. Every other property keeps its field default,
        /// for example DocId 0 and RunPath null. The copy starts with no PropertyChanged
        /// subscribers. It is virtual so that subclasses can return their own type.
        /// </summary>
        public virtual BaseFileInfo DeepCopy()
        {
            // Each string is turned into a new instance with string.Copy, and a null or empty
            // source becomes string.Empty. A copy of an item whose FilePath is null therefore
            // reports "" rather than null.
            return new BaseFileInfo
            {
                FileName = string.IsNullOrEmpty(FileName) ? string.Empty : string.Copy(FileName),
                FilePath = string.IsNullOrEmpty(FilePath) ? string.Empty : string.Copy(FilePath),
                FileSize = string.IsNullOrEmpty(FileSize) ? string.Empty : string.Copy(FileSize),
                ModifiedTime = string.IsNullOrEmpty(ModifiedTime) ? string.Empty : string.Copy(ModifiedTime),
                Score = Score,
                IsBestMatch = IsBestMatch,
                Type = Type,
                IsOpen = IsOpen,
                DeviceType = DeviceType,
                IsHShareVisible = IsHShareVisible
            };
        }

        private string fileName;
        private string filePath;
        private PluginDeviceType deviceType;
        private string fileSize;
        private string modifiedTime;
        private string updateStatus;
        private float score;
        private int docId;
        private bool isBestMatch;
        private string pluginName;
        private Visibility tagVisibility;
        private string tagContent;
        private ImageSource image;
        private PluginType type;
        /// <summary>
        /// Gives a new item an IsOpen value of true before any setter runs.
        /// </summary>
        private bool isOpen = true;
        private ProgramTypeEnum programtype;
        private string programId;
        private ProcessStartInfo runPath;
        /// <summary>
        /// Gives a new item an IsHShareVisible value of true before any setter runs.
        /// </summary>
        private bool isHShareVisible = true;
    }
}
