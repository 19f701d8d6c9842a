/*
 * Code-behind for one row of the recent-documents list. Each row reads its DocMessage from the
 * DataContext. Its click handlers pass that document's Index, as text, to the DocVM singleton's
 * SetUIReply with an event code for ignore, open, open path or download, and some of them also
 * send a message through IPCDoc.DataReport. The selection toggle keeps RecentDocs' SelectedNumber
 * counter in step with the document's NeedToRemove flag. The other mouse handlers only change the
 * opacity of two highlight borders and a tip popup, giving hover, press and release shades.
 */
using DllCardDoc.Common;
using DllCardDoc.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DllCardDoc.IPC;
using DllCardDoc.ViewModel;

namespace DllCardDoc
{
    public partial class DocFile : UserControl
    {
        public DocFile()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The window's item template makes one view per document and hands it the document as its
        /// DataContext: show its file name and the icon for its type and place (phone or PC).
        /// </summary>
        private void DocDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The as cast yields null for a missing or non-DocMessage context, and the handler
            // then leaves the text and icon as they were.
            DocMessage doc = DataContext as DocMessage;
            if (doc == null)
            {
                return;
            }
            txtContent.Text = System.IO.Path.GetFileName(doc.FilePath);
            imageFile.Source = CommonTools.GetFileIcon(doc.FilePath, (uint)doc.Progress);
        }

        private void CloseActionCompleted(object sender, EventArgs e)
        {
            // When the close action completes, the view model is told to ignore this document,
            // identified by its Index converted to a string.
            DocVM.GetInstance().SetUIReply(ConstDefine.DOC_REPLY_EVENT.DOC_REPLY_EVENT_IGNORE, (DataContext as DocMessage).Index.ToString());
        }

        private void BtnOpenPathClick(object sender, MouseButtonEventArgs e)
        {
            if (DataContext == null)
            {
                return;
            }

            // The open-path reply for this index is sent first, then OPEN_PATH_DOC is reported
            // over IPC with an empty payload.
            DocVM.GetInstance().SetUIReply(ConstDefine.DOC_REPLY_EVENT.DOC_REPLY_EVENT_OPEN_PATH, (DataContext as DocMessage).Index.ToString());
            string cmd = ConstDefine.OPEN_PATH_DOC;
            IPCDoc.DataReport(cmd, string.Empty);
        }

        private void BtnChoose(object sender, MouseButtonEventArgs e)
        {
            (DataContext as DocMessage).NeedToRemove = !(DataContext as DocMessage).NeedToRemove;
            // The flag is flipped before the counter changes, so the counter rises on select and
            // falls on deselect, and a second click undoes the first.
            if ((DataContext as DocMessage).NeedToRemove)
            {
                RecentDocs.GetInstance().SelectedNumber += 1;
            }
            else
            {
                RecentDocs.GetInstance().SelectedNumber -= 1;
            }

            // 0.2 is the pressed shade; BtnChooseUp drops it back to the 0.1 hover shade.
            borderChoose.Opacity = 0.2;
        }

        private void BtnDownClick(object sender, MouseButtonEventArgs e)
        {
            if (DataContext == null)
            {
                return;
            }

            DocVM.GetInstance().SetUIReply(ConstDefine.DOC_REPLY_EVENT.DOC_REPLY_EVENT_DOWNLOAD, (DataContext as DocMessage).Index.ToString());
            //Check if file downloaded finish
            if ((DataContext as DocMessage).Progress != CommonTools.LOCAL_FILE_PROGRESS)
            {
                // The progress grid is shown only for a document whose Progress differs from
                // LOCAL_FILE_PROGRESS; it is never hidden here.
                gridProgress.Visibility = Visibility.Visible;
            }
            // The payload is the literal JSON {"option":"1"}, reported under the CARDDOC command
            // after the download reply.
            string downloadDoc = "{\"option\":\"" + "1" + "\"}";
            IPCDoc.DataReport(ConstDefine.CARDDOC, downloadDoc);
        }

        private void gridOpenMouseEnter(object sender, MouseEventArgs e)
        {
            string strName = string.Empty;
            // Only an Image sender opens the popup, and its Name picks the tip text; any other
            // name keeps the text already shown.
            if (sender is Image)
            {
                Image image = sender as Image;
                if (image != null)
                {
                    strName = image.Name;
                    popupRefreshDes.IsOpen = true;
                }
            }
            switch (strName)
            {
                case "btnOpen":
                    textBlockOpen.Text = CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_DOCDLL_OPEN").ToString();
                    break;
                case "btnDown":
                    textBlockOpen.Text = CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_DOCDLL_DOWN").ToString();
                    break;
                default:
                    break;
            }
        }

        private void gridOpenMouseLeave(object sender, MouseEventArgs e)
        {
            popupRefreshDes.IsOpen = false;
        }

        /// <summary>
        /// The text blocks and their parent grid all hook this handler, and a mouse-up bubbles
        /// through each of them, so the event is marked handled once the open reply is sent. That
        /// also keeps it from the row's release handler, so the release shade is set here.
        /// </summary>
        private void docMouseLeftBtnUp(object sender, MouseButtonEventArgs e)
        {
            if (DataContext == null)
            {
                return;
            }

            DocVM.GetInstance().SetUIReply(ConstDefine.DOC_REPLY_EVENT.DOC_REPLY_EVENT_OPEN, (DataContext as DocMessage).Index.ToString());
            e.Handled = true;
            // Marking the event handled keeps it from reaching the row's own release handler, so
            // that handler is called directly to restore the 0.05 hover shade.
            doc_MouseLeftBtnUp(sender, e);
            //Check if file downloaded finish
            if ((DataContext as DocMessage).Progress != CommonTools.LOCAL_FILE_PROGRESS)
            {
                gridProgress.Visibility = Visibility.Visible;
            }
        }

        private void BtnChooseUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing returns from the 0.2 pressed shade to the same 0.1 that Grid_MouseEnter
            // uses for hover.
            borderChoose.Opacity = 0.1;
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            borderChoose.Opacity = 0;
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            borderChoose.Opacity = 0.1;
        }

        private void docMouseEnter(object sender, MouseEventArgs e)
        {
            // borderOpacity runs 0 at rest, 0.05 on hover and 0.1 while pressed, then back to 0.05
            // on release.
            borderOpacity.Opacity = 0.05;
        }

        private void docMouseLeave(object sender, MouseEventArgs e)
        {
            borderOpacity.Opacity = 0;
        }

        private void docMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            borderOpacity.Opacity = 0.1;
        }

        private void doc_MouseLeftBtnUp(object sender, MouseButtonEventArgs e)
        {
            borderOpacity.Opacity = 0.05;
        }
    }
}
