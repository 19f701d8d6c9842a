/*
 * Keeps CardList, the observable list of device cards: one card for the currently connected
 * device, inserted at index 0, plus accessory cards reported by the card manager proxy. Init
 * creates that proxy from the client and builds the status-text and image lookup tables. It then
 * subscribes to card add, remove and status events and to connected-device changes from
 * SuperDevSetVM, and loads existing cards in the background. Card-manager events and
 * connected-device changes are posted through dispatcher.InvokeAsync, so the list changes they
 * cause run on the window's dispatcher thread. Uninit removes the subscriptions and empties the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using VelveNia.Utils;
using HwMdcClientW;
using System.IO;
using System.Windows;

namespace VelveNia.ViewModels
{
    class DevCardSetVM
    {
        private HwMdcClientWraper client;
        private HwMdcDevCardWraper cardMgr;
        /// <summary>
        /// Window dispatcher from the constructor; every queued CardList change goes through it.
        /// </summary>
        private Dispatcher dispatcher;


        public DevCardCollection CardList { get; set; } = new DevCardCollection();

        /// <summary>
        /// Card for the currently connected device, or null. AddConnDev, RemoveConnDev and
        /// UpdateDev all branch on it.
        /// </summary>
        private DevCardVM connDev;

        /// <summary>
        /// Maps each of five accessory statuses to display text; built once by InitConnStateDict
        /// and read by AddCard and the status handler.
        /// </summary>
        private Dictionary<MdcAccessoryStatusW, string> connStateDict;

        private Dictionary<DeviceTypeW, string> superDevImgDict;

        /// <summary>
        /// Static, so the "Lan" resource is looked up once for the type. It must be loadable before
        /// the first instance is created, because accessoryWords reads from it during field
        /// initialization.
        /// </summary>
        private static System.Windows.Data.XmlDataProvider provider = System.Windows.Application.Current.TryFindResource("Lan") as System.Windows.Data.XmlDataProvider;
        /// <summary>
        /// Indexed by the integer value of MdcAccessoryStatusW in AddConnDev and InitConnStateDict,
        /// so the order of these five entries must match the enum's numbering.
        /// </summary>
        private string[] accessoryWords =
        {
            provider.Document.SelectSingleNode("resources/string[@name='IDS_MCU_MDC_ACCESSORY_ONLINE']").InnerText,
            provider.Document.SelectSingleNode("resources/string[@name='IDS_MCU_MDC_ACCESSORY_LOCAL_CONNECT']").InnerText,
            provider.Document.SelectSingleNode("resources/string[@name='IDS_MCU_MDC_ACCESSORY_OFFLINE']").InnerText,
            provider.Document.SelectSingleNode("resources/string[@name='IDS_MCU_MDC_ACCESSORY_CONNECTED']").InnerText,
            provider.Document.SelectSingleNode("resources/string[@name='IDS_MCU_MDC_ACCESSORY_UN_CONNECT']").InnerText
        };

        public DevCardSetVM(HwMdcClientWraper clientWraper, Dispatcher windowDispatcher)
        {
            client = clientWraper;
            dispatcher = windowDispatcher;
        }

        /// <summary>
        /// Returns false without subscribing if the client is null or the proxy can't be created.
        /// The lookup tables are built before the subscriptions so that handlers firing afterwards
        /// can use them, and the initial load runs last.
        /// </summary>
        public bool Init()
        {
            if (client == null)
            {
                Logger.Error("Client is null.", "Init");
                return false;
            }

            cardMgr = client.CreateDevCardMgrProxy();
            if (cardMgr == null)
            {
                Logger.Error("Create card mgr failed.", "Init");
                return false;
            }

            this.InitConnStateDict();
            this.InitSuperDevImgDict();

            cardMgr.OnDevCardAddEvent += CardMgr_OnDevCardAddEvent;
            cardMgr.OnDevCardRemoveEvent += CardMgr_OnDevCardRemoveEvent;
            cardMgr.OnDevCardStatusNotify += CardMgr_OnDevCardStatusNotify;

            var devMgr = SuperDevSetVM.GetInstance();
            devMgr.OnConnDevChanged += DevMgr_OnConnDevChanged;
            devMgr.OnConnDevNameChanged += UpdateDev;

            this.InitLoadCardInfo();

            return true;
        }

        /// <summary>
        /// Setting cardMgr to null also makes card posts still queued by InitLoadCardInfo skip
        /// themselves, since each compares cardMgr with the proxy it started with.
        /// </summary>
        public bool Uninit()
        {
            var devMgr = SuperDevSetVM.GetInstance();
            devMgr.OnConnDevChanged -= this.DevMgr_OnConnDevChanged;
            devMgr.OnConnDevNameChanged -= this.UpdateDev;

            if (cardMgr != null)
            {
                cardMgr.OnDevCardAddEvent -= this.CardMgr_OnDevCardAddEvent;
                cardMgr.OnDevCardRemoveEvent -= this.CardMgr_OnDevCardRemoveEvent;
                cardMgr.OnDevCardStatusNotify -= this.CardMgr_OnDevCardStatusNotify;
                cardMgr = null;
            }

            CardList.Clear();
            connDev = null;
            return true;
        }

        /// <summary>
        /// A second call while a connected-device card exists only refreshes that card's name and
        /// image through UpdateDev instead of adding another card.
        /// </summary>
        public void AddConnDev(SuperDevVM vm)
        {
            if (vm == null)
            {
                Logger.Warn("Input is null.", "AddConnDev");
                return;
            }
            if (this.connDev != null)
            {
                this.UpdateDev(vm);
                return;
            }
            Logger.Debug("[DevCardSetVM] Add conn dev.", "AddConnDev");
            // The connected-device card gets a null card manager, unlike accessory cards, which
            // receive cardMgr.
            DevCardVM card = new DevCardVM(null, client);

            card.CanShowOpButton = true;


            // 获取可执行文件的完整路径
            string exeFullPath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            // 获取可执行文件所在的目录
            FileInfo fileInfo = new FileInfo(exeFullPath);
            // 获取目录路径
            string directoryPath = fileInfo.DirectoryName;
            // Image paths are absolute, rooted at the running executable's directory.
            card.OPButtonImgPath = directoryPath + @"\res\drawable\hwmdc\ic_btn_on@2x.png";
            card.CardId = "Current conn dev";
            card.CardName = vm.DevName;
            // Status text comes straight from accessoryWords by the enum's integer value, the same
            // text connStateDict holds for STATUS_ONLINE_CONNECTED.
            card.ConnState = accessoryWords[(int)MdcAccessoryStatusW.STATUS_ONLINE_CONNECTED];
            card.ImgPath = GetDevImgByType(vm.DeviceType);

            if (this.connDev != null)
            {
                this.CardList.Remove(this.connDev);
            }

            this.connDev = card;
            // Inserting at 0 keeps the connected device first, and PreCount already holds the new
            // count when DealFreeTouchCard reads it.
            this.CardList.Insert(0, this.connDev);

            //特殊处理freeTouch卡片
            this.DealFreeTouchCard();
            
        }


        /// <summary>
        /// With no connected card, this only clears the field and reruns DealFreeTouchCard.
        /// </summary>
        public void RemoveConnDev()
        {
            if (connDev != null)
            {
                Logger.Debug("[DevCardSetVM] Remove conn dev.", "RemoveConnDev");
                CardList.Remove(connDev);
            }

            connDev = null;

            //特殊处理freeTouch卡片
            this.DealFreeTouchCard();
        }


        /// <summary>
        /// Finds the listed card whose CardId equals the reported hard id, then replaces its status
        /// text and shared flag. The log line uses a null-conditional call because the null check
        /// only runs later, inside the posted action.
        /// </summary>
        private void CardMgr_OnDevCardStatusNotify(MdcCardStatusW cardStatus)
        {
            Logger.Debug("[DevCardSetVM] CardMgr_OnDevCardAddEvent, id " + cardStatus?.GetCardHardId(), "CardMgr_OnDevCardStatusNotify");
            dispatcher.InvokeAsync(() => {
                if (cardStatus == null)
                {
                    Logger.Error("[DevCardSetVM] recv CardStatusNotify, inut null.", "CardMgr_OnDevCardStatusNotify");
                    return;
                }

                DevCardVM card = CardList.FirstOrDefault(vm =>
                {
                    if (vm.CardId == cardStatus.GetCardHardId())
                    {
                        return true;
                    }
                    return false;
                });

                if (card == null)
                {
                    Logger.Warn("[DevCardSetVM] Not find cardInfo to update.", "CardMgr_OnDevCardStatusNotify");
                    return;
                }

                card.ConnState = this.connStateDict[cardStatus.GetCardStatus()];
                card.IsShared = cardStatus.GetIsShared();
            });
        }

        /// <summary>
        /// Removes the first card whose CardId matches. An empty id or an unknown id is logged and
        /// changes nothing.
        /// </summary>
        private void RemoveCard(string cardId)
        {
            if (string.IsNullOrEmpty(cardId))
            {
                Logger.Error("[DevCardSetVM] CardId is null.", "RemoveCard");
                return;
            }

            DevCardVM card = CardList.FirstOrDefault(vm =>
            {
                if (vm.CardId == cardId)
                {
                    return true;
                }
                return false;
            });

            if (card == null)
            {
                Logger.Warn("[DevCardSetVM] Not find to remove card.", "RemoveCard");
                return;
            }

            CardList.Remove(card);

            //特殊处理freeTouch卡片
            this.DealFreeTouchCard();
            
        }

        private void CardMgr_OnDevCardRemoveEvent(string cardId)
        {
            Logger.Debug("[DevCardSetVM] CardMgr_OnDevCardAddEvent, id " + cardId, "CardMgr_OnDevCardRemoveEvent");
            dispatcher.InvokeAsync(() => {
                this.RemoveCard(cardId);
                
            });
        }

        /// <summary>
        /// Non-numeric text and values outside 0 to 4 both become 0. For example, "3" gives 3,
        /// while "7" and "abc" both give 0.
        /// </summary>
        private MdcAccessoryStatusW ConnStatusFromString(string status)
        {
            Logger.Debug("[DevCardSetVM] To convert status " + status, "ConnStatusFromString");
            int connect_status;
            if (!int.TryParse(status, out connect_status))
            {
                connect_status = 0;
            }
            if (connect_status < 0 || connect_status > 4)
            {
                Logger.Warn("[DevCardSetVM] status is out of range.", "ConnStatusFromString");
                connect_status = 0;
            }
            return (MdcAccessoryStatusW)connect_status;
        }

        /// <summary>
        /// Skips a card whose serial number is already listed, so the initial load and an add event
        /// for the same card yield one entry. Contents must hold at least three strings: [0] name,
        /// [1] numeric status text, [2] image path. For example, ["Pen", "9", path] gets the status
        /// text for 0, because 9 is out of range.
        /// </summary>
        private void AddCard(MdcAccessoriesCardDataInfoW newCardInfo)
        {
            DevCardVM card = this.CardList.FirstOrDefault(vm =>
            {
                if (vm.CardId == newCardInfo.GetSerialNumber())
                {
                    return true;
                }
                else
                {
                    return false;
                }
            });

            if (card != null)
            {
                Logger.Warn("[DevCardSetVM] CardInfo already exist." + newCardInfo.GetDesc(), "AddCard");
                return;
            }

            var contents = newCardInfo.GetContents();
            if (contents == null)
            {
                Logger.Warn("[DevCardSetVM] Card contents null." + newCardInfo.GetDesc(), "AddCard");
                return;
            }
            if (contents.Count < 3)
            {
                Logger.Warn("[DevCardSetVM] Card contents not enough." + newCardInfo.GetDesc(), "AddCard");
                return;
            }


            // Accessory cards are given cardMgr, whereas the connected-device card is built with
            // null.
            DevCardVM addCard = new DevCardVM(cardMgr, client)
            {
                CardId = newCardInfo.GetSerialNumber(),
                ModelId = newCardInfo.GetModeId(),
                CardName = contents[0],
                ConnState = connStateDict[ConnStatusFromString(contents[1])],
                ImgPath = contents[2],
                IsShared = newCardInfo.GetIsShared(),
                IsClicked = newCardInfo.GetIsClicked()
            };

            Logger.Debug("[DevCardSetVM] CardInfo id " + addCard.CardId + "; CardName " + addCard.CardName + "; ConnState " + addCard.ConnState + "; ImgPath " + addCard.ImgPath+ "; ModelId " + addCard.ModelId, "AddCard");
            Logger.Debug($"CardName:{addCard.CardName}, IsShared:{addCard.IsShared}", "AddCard");


            this.CardList.Add(addCard);

            //特殊处理freeTouch卡片
            this.DealFreeTouchCard();


        }

        /// <summary>
        /// Called after every add or remove, so PreCount equals the list's new size. A lone
        /// FreeTouchApp card (PreCount 1) gets its status text collapsed. Once a second card
        /// arrives (PreCount 2), the text becomes Hidden, which keeps its layout space.
        /// </summary>
        private void DealFreeTouchCard()
        {
            //特殊处理freeTouch卡片
            foreach (var card in CardList)
            {
                if (card.ModelId == "FreeTouchApp")
                {
                    if (CardList.PreCount == 1)
                    {
                        //数量变为1
                        card.StatusTextVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        card.StatusTextVisibility = Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// Runs directly when OnConnDevNameChanged fires and from AddConnDev, not through the
        /// dispatcher. It does nothing until AddConnDev has created connDev.
        /// </summary>
        private void UpdateDev(SuperDevVM vm)
        {
            if (vm == null)
            {
                Logger.Warn("vm is NULL", "UpdateDev");
                return;
            }
            if (connDev == null)
            {
                Logger.Warn("connDev is NULL", "UpdateDev");
                return;
            }
            Logger.Warn("[DevCardSetVM] Update conn dev.", "UpdateDev");

            this.connDev.CardName = vm.DevName;
            this.connDev.ImgPath = GetDevImgByType(vm.DeviceType);

        }

        #region EventHandle
        /// <summary>
        /// Null info is rejected on the thread that raised the event. Valid info is posted to the
        /// dispatcher so that AddCard changes CardList there.
        /// </summary>
        private void CardMgr_OnDevCardAddEvent(MdcAccessoriesCardDataInfoW newCardInfo)
        {
            if (newCardInfo == null)
            {
                Logger.Error("[DevCardSetVM] New card info is null.", "CardMgr_OnDevCardAddEvent");
                return;
            }
            Logger.Debug("[DevCardSetVM] CardMgr_OnDevCardAddEvent, id " + newCardInfo.GetSerialNumber(), "CardMgr_OnDevCardAddEvent");
            dispatcher.InvokeAsync(() => {
                this.AddCard(newCardInfo);
            });
        }

        /// <summary>
        /// A null device means disconnection and removes the connected card. Any other value adds
        /// that card or, if it already exists, refreshes it.
        /// </summary>
        private void DevMgr_OnConnDevChanged(SuperDevVM obj)
        {
            dispatcher.InvokeAsync(() => {
                if (obj == null)
                {
                    this.RemoveConnDev();
                }
                else
                {
                    this.AddConnDev(obj);
                }
            });
        }
        #endregion

        #region Init
        /// <summary>
        /// Returns at once if already built, so repeated Init calls keep the first table.
        /// </summary>
        private void InitConnStateDict()
        {
            if (connStateDict != null)
            {
                return;
            }

            connStateDict = new Dictionary<MdcAccessoryStatusW, string>();
            connStateDict[MdcAccessoryStatusW.STATUS_ONLINE_CONNECTED] = accessoryWords[(int)MdcAccessoryStatusW.STATUS_ONLINE_CONNECTED];
            connStateDict[MdcAccessoryStatusW.STATUS_ONLINE] = accessoryWords[(int)MdcAccessoryStatusW.STATUS_ONLINE];
            connStateDict[MdcAccessoryStatusW.STATUS_OFFLINE] = accessoryWords[(int)MdcAccessoryStatusW.STATUS_OFFLINE];
            connStateDict[MdcAccessoryStatusW.STATUS_OFFLINE_CONNECTED] = accessoryWords[(int)MdcAccessoryStatusW.STATUS_OFFLINE_CONNECTED];
            connStateDict[MdcAccessoryStatusW.STATUS_OFFLINE_DISCONNECTED] = accessoryWords[(int)MdcAccessoryStatusW.STATUS_OFFLINE_DISCONNECTED];
        }

        private void InitSuperDevImgDict()
        {
            // Exe's full path
            string exeFullPath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            // Get the directory's path
            FileInfo fileInfo = new FileInfo(exeFullPath);
            string directoryPath = fileInfo.DirectoryName;
            if ( superDevImgDict != null)
            {
                return;
            }

            // Only phone, pad and TV get an entry; GetDevImgByType falls back to an empty string
            // for any other type.
            superDevImgDict = new Dictionary<DeviceTypeW, string>();
            superDevImgDict[DeviceTypeW.HMW_PHONE] = directoryPath + @"\res\drawable\hwmdc\ic_card_phone@2x.png";
            superDevImgDict[DeviceTypeW.HMW_PAD] = directoryPath + @"\res\drawable\hwmdc\ic_card_pad@2x.png";
            superDevImgDict[DeviceTypeW.HMW_TV] = directoryPath + @"\res\drawable\hwmdc\ic_card_display@2x.png";
        }

        /// <summary>
        /// Requires InitSuperDevImgDict to have run, which Init does before any card is added.
        /// </summary>
        private string GetDevImgByType(DeviceTypeW type)
        {
            if (superDevImgDict.ContainsKey(type))
            {
                return superDevImgDict[type];
            }

            return string.Empty;
        }

        private async void InitLoadCardInfo()
        {
            // The proxy is captured before the background work so the dispatcher posts below can
            // tell whether cardMgr changed meanwhile.
            var mgr = cardMgr;
            await Task.Run(() => {
                List<MdcAccessoriesCardDataInfoW> cards = new List<MdcAccessoriesCardDataInfoW>();
                // GetAllDeviceCard fills the list on a thread-pool thread, keeping the proxy call
                // off the dispatcher. Each card is then posted back separately for AddCard.
                mgr.GetAllDeviceCard(cards);
                Logger.Debug("[DevCardSetVM] Init load card count " + CardList.Count, "InitLoadCardInfo");
                if (cards.Count > 0)
                {
                    foreach (var card in cards)
                    {

                        dispatcher.InvokeAsync(() =>
                        {
                            // Drops the card if Uninit or a later Init replaced cardMgr after the
                            // load began, so a stale load can't fill a cleared or newer list.
                            if (cardMgr != mgr)
                            {
                                return;
                            }
                            this.AddCard(card);
                        });


                    }
                }

            });
        }
        #endregion
        
    }
}
