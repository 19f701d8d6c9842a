/*
 * Keeps one shared card layout for the current user: a list of card entries (card id, position,
 * size spec, subtype, task id) plus a modification time, stored as JSON through RegeditConfigData
 * under a key made from a resolved user id with a "V1" suffix. Construction reads the V1 layout,
 * or converts an older list of DLL names into V1 form, then restores a per-ability cloud
 * dictionary from UserConfig. Local edits go through SetConfigDatas or AddConfigData, which store
 * the layout at once. Cloud sync runs on BackgroundWorker threads: a pull compares the cloud
 * coordinate version with the local modification time to decide whether cloud or local entries
 * win, a push uploads the local layout, and ModifySubscription sends the add and delete lists.
 * GetAbilityId and GetCardId translate between layout card ids and cloud ability ids.
 */
using NS_CardTools;
using NS_Config;
using NS_Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Windows;

namespace NS_CardContainer
{

    /// <summary>
    /// Singleton holder of the layout; GetInstance creates it, and static helpers convert between
    /// layout entries, cloud service records and Card objects.
    /// </summary>
    public class GlobalIndexConfig
    {
        /// <summary>
        /// Created on the first GetInstance call; nothing in this class resets it.
        /// </summary>
        private static GlobalIndexConfig m_globalIndex = null;
        private static log4net.ILog sm_log = Log.getLog("logger_container");
        /// <summary>
        /// Suffix appended to the resolved user id to form the storage key of the current JSON
        /// format; the older format is looked up with the bare user id.
        /// </summary>
        const string configVersion = "V1";
        /// <summary>
        /// The live layout. The constructor seeds its time and version, and ReadConfig may then
        /// replace the whole object.
        /// </summary>
        ConfigDatas m_configDatas = new ConfigDatas();
        /// <summary>
        /// Baseline modification time for layouts with no user edit, so any later coordinate
        /// version from the cloud takes the cloud path in PullUserServiceListToClould.
        /// </summary>
        DateTime defaultVersion = new DateTime(2021, 1, 1);
        /// <summary>
        /// Cloud-side data per card keyed by ability id (not card id), supplying subtype and task
        /// id to requests; stored as JSON in UserConfig.cloudCardConfig.
        /// </summary>
        Dictionary<string, CloudCardConfig> m_cloudCardConfig = new Dictionary<string, CloudCardConfig>();
        /// <summary>
        /// Fallback layout of seven cards at positions "1-1234" to "7-1234", all spec "2*4".
        /// UpdateDefaultConfig and LoadNeverUse replace it at run time, and ReadDefaultConfig and
        /// ReadConfigV0 read it.
        /// </summary>
        string defaultConfig = "{\"HiboardVersion\":\"11.1.3.300\",\"configDatas\":[{\"cardId\":\"BUILTIN_WEATHER\",\"posit\":\"1-1234\",\"spec\":\"2*4\",\"subtype\":\"1\",\"taskId\":\"\"},{\"cardId\":\"Cloud_calendar\",\"posit\":\"2-1234\",\"spec\":\"2*4\",\"subtype\":\"1\",\"taskId\":\"\"},{\"cardId\":\"BUILTIN_LOGISTICS\",\"posit\":\"3-1234\",\"spec\":\"2*4\",\"subtype\":\"1\",\"taskId\":\"\"},{\"cardId\":\"Intelligent_topsearch_pc\",\"posit\":\"4-1234\",\"spec\":\"2*4\",\"subtype\":\"1\",\"taskId\":\"\"},{\"cardId\":\"Intelligent_clipboard_pc\",\"posit\":\"5-1234\",\"spec\":\"2*4\",\"subtype\":\"1\",\"taskId\":\"\"},{\"cardId\":\"Intelligent_documents_pc\",\"posit\":\"6-1234\",\"spec\":\"2*4\",\"subtype\":\"1\",\"taskId\":\"\"},{\"cardId\":\"BUILTIN_FEED\",\"posit\":\"7-1234\",\"spec\":\"2*4\",\"subtype\":\"1\",\"taskId\":\"\"}],\"modifiedtime\":\"\\/Date(1640931695124+0800)\\/\"}";

        /// <summary>
        /// Every card id known for the running version, read once when the instance is built;
        /// GetConfigChanged reports any id absent from the layout as a deletion.
        /// </summary>
        List<string> cardIds = VersionConfig.getInstatnce().getAllCardsId(IPC_Base.GetHiboardVersion());
        /// <summary>
        /// Maps the first comma segment of an old-format DLL name to a card id in ReadConfigV0;
        /// names missing here are dropped but still use up a position number.
        /// </summary>
        private static Dictionary<string, string> dllnames_cardId = new Dictionary<string, string>() {
            { "DllCardClipboard","Intelligent_clipboard_pc" },
            { "DllCardDoc","Intelligent_documents_pc" },
            { "DllCardNews","BUILTIN_FEED" },
            { "DllCardWeather","BUILTIN_WEATHER" },
            { "DllCardExpress","BUILTIN_LOGISTICS" },
            { "DllCardHotTopic","Intelligent_topsearch_pc" },
            { "DllCardAgenda","Cloud_calendar" }
        };
        /// <summary>
        /// Raised by SetConfigDatas when the layout actually changes; ReadConfig and a successful
        /// push clear it.
        /// </summary>
        bool ischanged = false;
        
        /// <summary>
        /// Public flag that ReadConfig resets to false.
        /// </summary>
        public bool isloaded = false;
        /// <summary>
        /// Raised through the WPF dispatcher after SetConfigDatas stores a changed list, so
        /// handlers run on the UI thread even when the change came from a pull worker; the args
        /// carry the caller's change object.
        /// </summary>
        public EventHandler<ConfigChangeEventArgs> ListChanged = null;

        
        //runworker 不支持重入
        bool pushIsbusy = false;

        /// <summary>
        /// Time and user id of the last successful pull; a non-forced pull for the same non-empty
        /// user inside ten minutes is skipped. MinValue lets the first pull through.
        /// </summary>
        private DateTime lastTimePull = DateTime.MinValue;
        private string lastPullUserId = "";

        /// <summary>
        /// Kept as object and turned into an empty List&lt;Card&gt; on the first get, so the getter
        /// does not return null unless a caller set it to null.
        /// </summary>
        private object m_serviceMarket_cards = null;
        public List<Card> serviceMarket_cards
        {
            get { return (List<Card>)(m_serviceMarket_cards ?? (m_serviceMarket_cards = new List<Card>())); }
            set { m_serviceMarket_cards = value; }
        }

        /// <summary>
        /// Seeds time and version before ReadConfig, so if no stored layout exists or the V1 JSON
        /// fails to parse, the layout keeps the baseline time and the running version.
        /// </summary>
        private GlobalIndexConfig()
        {
            
            m_configDatas.modifiedtime = defaultVersion;
            m_configDatas.HiboardVersion = IPC_Base.GetHiboardVersion();
            ReadConfig();
            
        }

        /// <summary>
        /// Lazy creation; the first call reads storage and UserConfig through the constructor, so
        /// it does I/O and IPC work.
        /// </summary>
        public static GlobalIndexConfig GetInstance()
        {
            if (m_globalIndex == null)
            {
                m_globalIndex = new GlobalIndexConfig();
                
            }
            return m_globalIndex;
        }
        /// <summary>
        /// Stores the current layout under the V1 key; a null layout is only logged.
        /// </summary>
        public void WriteConfig()
        {
            if (null != m_configDatas)
            {
                WriteConfig(m_configDatas);
            }
            else
            {
                sm_log.Info("configDatas is NULL");
            }
        }

        /// <summary>
        /// Tries V1 first and reads V0 only when no V1 entry exists; if neither exists, the layout
        /// stays as the constructor seeded it. The cloud dictionary is then loaded, and an empty or
        /// unparsable string keeps the existing dictionary.
        /// </summary>
        public void ReadConfig()
        {
            if (IsConfigExistsV1())
            {
                ReadConfigV1();
            }
            else if(IsConfigExistsV0())
            {
                ReadConfigV0();
                // ReadConfigV0 returns early without writing when its JSON does not parse; this
                // write still creates a V1 entry from whatever layout is in memory, so the next
                // start takes the V1 path.
                WriteConfig();
            }

            string strOld = UserConfig.getInstance().cloudCardConfig;
            if (!string.IsNullOrEmpty(strOld))
            {
                Dictionary<string, CloudCardConfig> tmpList = JsonSerialization.JsonToObject<Dictionary<string, CloudCardConfig>>(strOld);
                if (null != tmpList)
                {
                    m_cloudCardConfig = tmpList;
                }
            }

            // A freshly read layout counts as unchanged.
            ischanged = false;
            isloaded = false;
        }

        
        /// <summary>
        /// Returns the stored cloud entry for the card's id when present; otherwise returns a new
        /// default entry with subtype "1" and the card's own spec, which is not added to the
        /// dictionary.
        /// </summary>
        public CloudCardConfig GetCloudData(Card card)
        {
            if(null !=m_cloudCardConfig)
            {
                if (m_cloudCardConfig.ContainsKey(card.m_cardID))
                {
                    return m_cloudCardConfig[card.m_cardID];
                }
            }
            return new CloudCardConfig()
            {
                abilityId = card.m_cardID,
                subtype = "1",
                spec = card.GetSpec()
            };
        }

        /// <summary>
        /// Replaces the layout with the current template and resets the time to the baseline, so
        /// the next pull treats any cloud version as newer. Nothing is written and ListChanged is
        /// not raised.
        /// </summary>
        public void ReadDefaultConfig()
        {
            m_configDatas = JsonSerialization.JsonToObject<ConfigDatas>(defaultConfig);
            m_configDatas.modifiedtime = defaultVersion;
            m_configDatas.Sort();
        }

        public ConfigDatas GetConfigDatas()
        {
            return m_configDatas;
        }

        /// <summary>
        /// Stores a new layout, stamps the time unless updateTime is false, raises ListChanged and
        /// writes. Cloud loaders pass false so the cloud time they set beforehand is kept.
        /// </summary>
        public void SetConfigDatas(List<ConfigData> configDatas, object changeObject,bool updateTime = true)
        {
            // No-op when the lists match entry by entry on cardId, spec and posit; changes only to
            // subtype, taskId or zIndex are ignored. The stored list is sorted and the incoming
            // one may not be, so the same cards in a different order count as a change.
            if (null != configDatas
                && m_configDatas.configDatas.Count == configDatas.Count
                &&  ConfigEqual(configDatas, m_configDatas.configDatas))
            {
                return;
            }
            
            // Keeps the caller's list instance rather than a copy, so later changes to that list
            // change the layout.
            m_configDatas.configDatas = configDatas;
            m_configDatas.Sort();

            ischanged = true;
            if (updateTime)
            {
                // Local time; a push formats it as the coordinate version, so a later local edit
                // beats an older cloud version on the next pull.
                m_configDatas.modifiedtime = DateTime.Now;
            }
            sm_log.Info("SetConfigDatas updateTime is :" + m_configDatas.modifiedtime.ToString("yyyy-MM-dd HH:mm:ss"));
            if (null != ListChanged)
            {
                // BeginInvoke queues the event without waiting, so handlers can run after
                // WriteConfig below has already stored the list.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ListChanged(this, new ConfigChangeEventArgs() { Object = changeObject });
                }));
            }
            
            WriteConfig();
        }
		/// <summary>
		/// Appends an entry only when its cardId is not already present, then stamps the time,
		/// sorts and writes. It neither sets ischanged nor raises ListChanged.
		/// </summary>
		public void AddConfigData(ConfigData newData)
        {
            for (int i = 0; i < m_configDatas.configDatas.Count; ++i)
            {
                if (m_configDatas.configDatas[i].cardId == newData.cardId)
                {
                    return;
                }
            }
            m_configDatas.configDatas.Add(newData);
            m_configDatas.modifiedtime = System.DateTime.Now;
            m_configDatas.Sort();
            WriteConfig();
        }
        /// <summary>
        /// Computes the diff on the calling thread and sends it on a worker. GetConfigChanged puts
        /// every layout entry with a card id into the add list, so the request carries the full
        /// current set plus the cards missing from it.
        /// </summary>
        public void ModifySubscription()
        {
            List<ConfigData> addconfig = new List<ConfigData>();
            List<ConfigData> deleteconfig = new List<ConfigData>();
            // Also fills any empty spec in the live layout entries with "2*4".
            GetConfigChanged(m_configDatas.configDatas, out addconfig, out deleteconfig);
            if((addconfig ==null || addconfig.Count ==0)
                &&(deleteconfig == null || deleteconfig.Count == 0))
            {
                return;
            }
            
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                // The buffer capacity is passed as the maximum reply length for the IPC call.
                StringBuilder retbuf = new StringBuilder(BufSize.BufSize_10K);
                // Runs on the worker thread and removes each deleted ability from
                // m_cloudCardConfig while building the request.
                string strTest = GetModifyData(addconfig, deleteconfig);
                IPC_Public.ModifySubscription(strTest, retbuf, retbuf.Capacity);
                string ret = retbuf.ToString();
                e.Result = ret;
            };
            worker.RunWorkerCompleted += (sender, e) =>
            {
                // Errors and null results are dropped with no log; removals from the dictionary
                // stay in memory but are not written to UserConfig.
                if (e.Error != null || e.Result == null)
                {

                }
                else
                {
                    string str = e.Result as string;
                    if(string.IsNullOrEmpty(str))
                    {
                        return;
                    }
                    ModifySubscriptionResponse retobj = JsonSerialization.JsonToObject<ModifySubscriptionResponse>(str);
                    if(retobj == null || string.IsNullOrEmpty(retobj.code))
                    {
                        return;
                    }
                    // Only a success code stores the dictionary, including the removals made by
                    // GetModifyData.
                    if (retobj.code == IPC_Public.SUCCESS_CODE)
                    {
                        sm_log.Info("SUCCESS");
                        UserConfig.getInstance().cloudCardConfig = JsonSerialization.ObjectToJson<Dictionary<string, CloudCardConfig>>(m_cloudCardConfig);
                    }
                }
            };
            worker.RunWorkerAsync();
        }
        /// <summary>
        /// Builds the subscription JSON: each added card becomes operate "1" with subtype "1"; each
        /// deleted card becomes operate "2" with subtype and task id taken from the cloud
        /// dictionary when present, else "1" and "".
        /// </summary>
        private string GetModifyData(List<ConfigData> addconfig, List<ConfigData> deleteconfig)
        {

            List<NativeAbility> nativeAbilities = new List<NativeAbility>();

            foreach (ConfigData o in addconfig)
            {
                
                nativeAbilities.Add(new NativeAbility()
                {
                    abilityId = GetAbilityId(o.cardId),
                    operate = "1",
                    spec = o.spec,
                    subType = "1"
                });
            }
            
            foreach (ConfigData o in deleteconfig)
            {
                // Subtype and task id come from the dictionary looked up by ability id, not from
                // the values GetConfigChanged placed on the entry.
                string subtype = "1";
                string taskid = "";
                string abilityId = GetAbilityId(o.cardId);
                if (m_cloudCardConfig.ContainsKey(abilityId))
                {
                    subtype = m_cloudCardConfig[abilityId].subtype;
                    taskid = m_cloudCardConfig[abilityId].taskid;
                    // Dropped from the dictionary as soon as the delete is queued, before the
                    // reply is known.
                    m_cloudCardConfig.Remove(abilityId);
                }
                nativeAbilities.Add(new NativeAbility()
                {
                    abilityId = abilityId,
                    operate = "2",
                    spec = o.spec,
                    subType = subtype,
                    taskId = taskid
                });
            }
            ModifySubscriptionRequeset requeset = new ModifySubscriptionRequeset() { nativeAbilities = nativeAbilities.ToArray() };
            return JsonSerialization.ObjectToJson(requeset);
        }
        /// <summary>
        /// Example: cardIds {A, B, C} and layout {A, C} give add {A, C} and delete {B}. Layout ids
        /// not found in cardIds still go into the add list, and a duplicated layout id removes only
        /// one occurrence from the remainder.
        /// </summary>
        public void GetConfigChanged(List<ConfigData> configData ,out List<ConfigData> addconfig,out List<ConfigData> deleteconfig)
        {
            List<string> exceptDllnames = new List<string>(cardIds);
            addconfig = new List<ConfigData>();
            deleteconfig = new List<ConfigData>();
            foreach (ConfigData o in configData)
            {
                if (string.IsNullOrEmpty(o.cardId))
                {
                    continue;
                }
                if (string.IsNullOrEmpty(o.spec))
                {
                    // Changes the entry in the caller's list itself, so the layout gains this
                    // spec.
                    o.spec = "2*4";
                }
                addconfig.Add(o);
                exceptDllnames.Remove(o.cardId);
            }
            
            // Ids left over are ones the layout no longer holds; each takes its subtype and task
            // id from the cloud dictionary, else "1" and "".
            foreach (string str in exceptDllnames)
            {
                string abilityId = GetAbilityId(str);
                CloudCardConfig cLoudCardConfig = null;
                if (m_cloudCardConfig.ContainsKey(abilityId))
                {
                    cLoudCardConfig = m_cloudCardConfig[abilityId];
                }
                else
                {
                    cLoudCardConfig = new CloudCardConfig() {
                        subtype = "1",
                        taskid = "",
                    };
                }
                // The deletion keeps the card id; GetModifyData maps it to the ability id later.
                deleteconfig.Add(new ConfigData()
                {
                    cardId = str,
                    subtype = cLoudCardConfig.subtype,
                    taskId = cLoudCardConfig.taskid
                });
            }
        }

        /// <summary>
        /// Compares by index on cardId, spec and posit only. Example: [A, B] against [B, A] returns
        /// false.
        /// </summary>
        public bool ConfigEqual(List<ConfigData> configData1, List<ConfigData> configData2)
        {
            if (configData1.Count != configData2.Count)
            {
                return false;
            }

            for (int idx = 0; idx<configData1.Count; ++idx)
            {
                if (configData1[idx].cardId != configData2[idx].cardId || configData1[idx].spec != configData2[idx].spec || configData1[idx].posit != configData2[idx].posit)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when both names share the same text before the first comma, e.g. "X,1" and "X,2";
        /// null or empty input gives false.
        /// </summary>
        public static bool IsEqualsDllName(string DllName, string DllName2)
        {
            if (string.IsNullOrEmpty(DllName) || string.IsNullOrEmpty(DllName2))
            {
                return false;
            }
            string[] dllInfo1 = DllName.Split(new char[] { ',' });
            string[] dllInfo2 = DllName2.Split(new char[] { ',' });
            if (null == dllInfo1 
                || 0 == dllInfo1.Length
                || null == dllInfo2
                || 0 == dllInfo2.Length)
            {
                return false;
            }
            if (dllInfo1[0] == dllInfo2[0])
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the text before the first comma, or the whole name when it has none; null or
        /// empty input gives "".
        /// </summary>
        public static string GetDllName(string DllName)
        {
            if( string.IsNullOrEmpty(DllName))
            {
                return "";
            }
            string[] dllInfo = DllName.Split(new char[] { ',' });
            if (null == dllInfo || 0 == dllInfo.Length)
            {
                return "";
            }
            return dllInfo[0];
        }
        /// <summary>
        /// Skips the call when a push is in flight. The flag is set inside DoWork and cleared in
        /// RunWorkerCompleted, so two calls made before the first worker starts can both pass this
        /// check.
        /// </summary>
        public void PushUserServiceListToClould()
        {
            if (pushIsbusy)
            {
                return;
            }

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                sm_log.Info("PushUserServiceListToClould start");
                pushIsbusy = true;
                List<FlowServiceCoordinate> flowServiceCoordinates = null;
                ConfigDataToFlowServiceCoordinate(out flowServiceCoordinates);
                // coordinateVersion is the local modification time as fourteen digits, year
                // through second, in invariant culture; GetInstance() returns this same object.
                UploadUserServicesListRequeset requeset = new UploadUserServicesListRequeset()
                {
                    operate = "1",
                    coordinateVersion = GetInstance().m_configDatas.modifiedtime.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture),
                    serviceFlowCoordinate = new ServiceFlowCoordinate()
                    {
                        userServiceCoordinateList = flowServiceCoordinates.ToArray()
                    }
                };
                string strRequest = JsonSerialization.ObjectToJson<UploadUserServicesListRequeset>(requeset);
                // Up to 1M of reply text is accepted from the upload call.
                StringBuilder retbuf = new StringBuilder(BufSize.BufSize_1M);
                bool ret = IPC_Public.UploadUserServicesList(strRequest, retbuf, retbuf.Capacity);
                if (!ret)
                {
                    sm_log.Info("PushUserServiceListToClould failed");
                }
                else
                {
                    UploadUserServicesListResponse response = JsonSerialization.JsonToObject<UploadUserServicesListResponse>(retbuf.ToString());
                    if (response == null)
                    {
                        sm_log.Info("PushUserServiceListToClould failed:Response null:" + retbuf.ToString());
                        return;
                    }
                    // Only a success code marks the layout as in sync; other codes are just
                    // logged.
                    if (response.code == IPC_Public.SUCCESS_CODE)
                    {
                        ischanged = false;
                    }
                    sm_log.Info(string.Format("result:{0},dis is {1}", response.code, response.desc));
                }
            };
            // Runs after DoWork ends by any path, including the early return on a null response.
            worker.RunWorkerCompleted += (sender, e) =>
            {
                pushIsbusy = false;
            };
            worker.RunWorkerAsync();
        }
        /// <summary>
        /// Fetches the cloud service list and merges it with the local layout. Without force, a
        /// call made within ten minutes of the last successful pull for the same non-empty user id
        /// is skipped; e.g. nine minutes later it returns, eleven minutes later or for another user
        /// it runs.
        /// </summary>
        public void PullUserServiceListToClould(bool force = false)
        {
            // Resolved on the calling thread and captured by the worker, so lastPullUserId records
            // the user that was active when the pull began.
            string strUsrId = GlobalTools.GetUserConfigConfirmUsrId(IPC_Base.GetCurrentUserId(), IPC_Base.GetCurrentSite().ToString(), RegeditConfigData.getInstance().checkOfflineExists);
            if(!force)
            {
                if (DateTime.Now - lastTimePull < new TimeSpan(0, 10, 0))
                {
                    if(!string.IsNullOrEmpty(lastPullUserId) && lastPullUserId == strUsrId)
                    {
                        sm_log.Info("lastTimePull less 10 miutes");
                        return;
                    }
                }
            }
            
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                sm_log.Info("PullUserServiceListToClould start");
                StringBuilder retbuf = new StringBuilder(BufSize.BufSize_1M);
                // No request body is sent; the reply fills a 1M buffer.
                bool ret = IPC_Public.QueryUserServicesList(retbuf, retbuf.Capacity);
                if (!ret)
                {
                    sm_log.Info("PullUserServiceListToClould failed");
                }
                else
                {
                    QueryUserServicesListResponse response = JsonSerialization.JsonToObject<QueryUserServicesListResponse>(retbuf.ToString());
                    if(response == null)
                    {
                        sm_log.Info("QueryUserServicesListResponse is null:" + retbuf.ToString());
                        return;
                    }
                    if(response.code != IPC_Public.SUCCESS_CODE)
                    {
                        sm_log.Info("QueryUserServicesListResponse erro desc is:" + response.desc);
                        return;
                    }
                    // Set only after a success code, so failed pulls do not start the ten-minute
                    // wait.
                    lastTimePull = DateTime.Now;
                    lastPullUserId = strUsrId;

                    QueryUserServicesListResponseData data = response.data;
                    // The cloud dictionary is refreshed before any layout decision, so a push
                    // later in this pull carries the new subtypes and task ids.
                    updateLocalCloudData(data.serviceFlow);

                    // Layout existence is checked again here on the worker thread, after the reply
                    // arrives.
                    if (IsConfigExistsV1())
                    {
                        if (!string.IsNullOrEmpty(data.serviceStrategyParam.coordinateVersion))
                        {
                            try
                            {
                                // ParseExact throws on any other format; the catch below logs it
                                // and leaves the layout as it was, though the cloud dictionary is
                                // already updated.
                                DateTime verdateTmp = DateTime.ParseExact(data.serviceStrategyParam.coordinateVersion, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
                                sm_log.Info(string.Format("cloud time is{0} local time is {1}", verdateTmp.ToString(), m_configDatas.modifiedtime.ToString()));
                                // Cloud wins only when strictly newer. Equal times, e.g. both at
                                // the same second, take the local path and push.
                                if (verdateTmp > m_configDatas.modifiedtime)
                                {
                                    // Set before LoadUsed, which passes updateTime false, so this
                                    // cloud time is what gets stored.
                                    m_configDatas.modifiedtime = verdateTmp;
                                    LoadUsed(data.serviceFlow);
                                }
                                else
                                {
                                    // Local layout is newer or equal: only recommended services
                                    // are merged in, then the local layout is uploaded with its
                                    // own time.
                                    LoadRecService(data.serviceFlow);
                                    PushUserServiceListToClould();
                                }
                            }
                            catch (Exception ex)
                            {
                                string strReplace = ex.Message;
                                // The message is passed by ref and changed in place before
                                // logging.
                                GlobalTools.StripNonEnglish(ref strReplace);
                                sm_log.Error("LoadUsed failed :" + strReplace);
                            }

                        }
                        else
                        {
                            // No cloud version: the cloud user list only becomes the template for
                            // ReadDefaultConfig, and the live layout takes just the recommended
                            // services.
                            UpdateDefaultConfig(data.serviceFlow);
                            LoadRecService(data.serviceFlow);
                        }
                    }
                    else
                    {
                        // With no stored layout, this device is new for the user. A cloud version
                        // means the user has a layout elsewhere; none means a fresh user. This
                        // branch parses the fixed push format.
                        if (!string.IsNullOrEmpty(data.serviceStrategyParam.coordinateVersion))
                        {
                            try
                            {
                                // The layout adopts the cloud time, so a later pull sees the two
                                // times as equal and keeps local.
                                DateTime verdateTmp = DateTime.ParseExact(data.serviceStrategyParam.coordinateVersion, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                                m_configDatas.modifiedtime = verdateTmp;
                                LoadFirstUse(data.serviceFlow);
                            }
                            catch
                            {
                                sm_log.Info("LoadFirstUse failed");
                            }


                        }
                        else
                        {
                            // With no version anywhere, the layout is stamped now, so the next
                            // pull keeps it and pushes it.
                            m_configDatas.modifiedtime = System.DateTime.Now;
                            LoadNeverUse(data.serviceFlow);
                        }

                    }

                }
            };
            worker.RunWorkerAsync();
            
            
        }

        /// <summary>
        /// Builds a layout for a user with no cloud version: fills empty positions from
        /// originalPosition on the service objects, converts them, merges recommended services,
        /// sorts, makes the result the new template and writes it. ListChanged is not raised.
        /// </summary>
        protected void LoadNeverUse(ServiceFlow serviceFlow)
        {
            sm_log.Info("LoadNeverUse");
            // Returns with the layout untouched; the caller has already changed modifiedtime.
            if (null == serviceFlow.userServiceList) return;
            List<FlowService> FlowServices = serviceFlow.userServiceList.ToList();
            foreach (FlowService flowService in FlowServices)
            {
                if (string.IsNullOrEmpty(flowService.position))
                {
                    flowService.position = flowService.originalPosition;
                }
            }
            List<ConfigData> newConfig = null;
            FlowServiceToConfigData(FlowServices, out newConfig);
            if (null != serviceFlow.recServiceList)
            {
                LoadRecServiceList(serviceFlow.recServiceList.ToList(), ref newConfig);
            }
            // Assigned directly, bypassing SetConfigDatas' comparison, event and ischanged flag.
            m_configDatas.configDatas = newConfig;
            m_configDatas.Sort();
            //保存免登录用户第一次打开的卡片设置
            try
            {
                string strJson = JsonSerialization.ObjectToJson<ConfigDatas>(m_configDatas);
                // A later ReadDefaultConfig or ReadConfigV0 fallback uses this layout; a
                // serialization failure keeps the previous template.
                defaultConfig = strJson;
            }
            catch { }

            WriteConfig();
        }
        /// <summary>
        /// Same as LoadNeverUse minus the position fill-in and the template update; the caller has
        /// already set the cloud time.
        /// </summary>
        protected void LoadFirstUse(ServiceFlow serviceFlow)
        {
            sm_log.Info("LoadFirstUse");
            if (null == serviceFlow.userServiceList) return;
            List<FlowService> FlowServices = serviceFlow.userServiceList.ToList();
            List<ConfigData> newConfig = null;
            FlowServiceToConfigData(FlowServices, out newConfig);
            if (null != serviceFlow.recServiceList)
            {
                LoadRecServiceList(serviceFlow.recServiceList.ToList(), ref newConfig);
            }
            m_configDatas.configDatas = newConfig;
            m_configDatas.Sort();
            WriteConfig();
        }

        /// <summary>
        /// Cloud wins on which cards exist: MergeClouldConfig keeps local settings for cards
        /// present both here and in the cloud and drops cards only present locally. SetConfigDatas
        /// then raises ListChanged and writes, keeping the cloud time.
        /// </summary>
        protected void LoadUsed(ServiceFlow serviceFlow)
        {
            sm_log.Info("LoadUsed");
            if (null == serviceFlow.userServiceList) return;
            List<FlowService> FlowServices = serviceFlow.userServiceList.ToList();
            List<ConfigData> newConfig = null;
            FlowServiceToConfigData(FlowServices, out newConfig);
            if (null != serviceFlow.recServiceList)
            {
                LoadRecServiceList(serviceFlow.recServiceList.ToList(), ref newConfig);
            }
            List<ConfigData> mergeConfig = new List<ConfigData>();
            MergeClouldConfig(newConfig, out mergeConfig);
            SetConfigDatas(mergeConfig, this,false);
            sm_log.Info("LoadUsed over");
        }

        /// <summary>
        /// Merges only the recommended services into the local layout, leaving user services as
        /// stored locally, then stores through SetConfigDatas without a new time.
        /// </summary>
        protected void LoadRecService(ServiceFlow serviceFlow)
        {
            sm_log.Info("LoadRecService");
            FlowService[] flowservice = serviceFlow.recServiceList;
            if(null == flowservice)
            {
                return;
            }
            List<ConfigData> RecConfigs = null;
            // RecConfigs starts null; LoadRecServiceList creates the list.
            LoadRecServiceList(flowservice.ToList(), ref RecConfigs);
            List<ConfigData> mergeConfig = new List<ConfigData>();
            MergeClouldRecConfig(RecConfigs, out mergeConfig);
            SetConfigDatas(mergeConfig, this,false);
        }

        /// <summary>
        /// Rewrites the template from the cloud user services with the baseline time and running
        /// version; the live layout is not touched. Null, missing or empty lists leave the template
        /// as it is.
        /// </summary>
        protected void UpdateDefaultConfig(ServiceFlow serviceFlow)
        {
            if (null == serviceFlow || null == serviceFlow.userServiceList || serviceFlow.userServiceList.Count() < 1) return;
            List<FlowService> FlowServices = serviceFlow.userServiceList.ToList();
            List<ConfigData> newConfig = null;
            FlowServiceToConfigData(FlowServices, out newConfig);
            try 
            {
                ConfigDatas conData = new ConfigDatas()
                {
                    HiboardVersion = IPC_Base.GetHiboardVersion(),configDatas = newConfig,modifiedtime = defaultVersion
                };
                string strJson = JsonSerialization.ObjectToJson<ConfigDatas>(conData);
                defaultConfig = strJson;
            }
            catch { }
        }
        /// <summary>
        /// Result follows the cloud order. Example: local {A at "1-1234", B}, cloud {A at "3-12",
        /// C} give {local A, cloud C}; B is dropped. A cardId repeated in the local layout makes
        /// Dictionary.Add throw.
        /// </summary>
        protected void MergeClouldConfig(List<ConfigData> cloudConfig, out List<ConfigData> resultData)
        {
            Dictionary<string, ConfigData> oldConfig = new Dictionary<string, ConfigData>();
            foreach (ConfigData config in m_configDatas.configDatas)
            {
                
                    oldConfig.Add(config.cardId, config);
                
            }
            resultData = new List<ConfigData>();
            foreach (ConfigData config in cloudConfig)
            {
                if (oldConfig.ContainsKey(config.cardId))
                {
                    resultData.Add(oldConfig[config.cardId]);

                }
                else
                {
                    resultData.Add(config);
                }
            }
        }
        /// <summary>
        /// Keeps local order: a local card also in the recommended list takes the recommended entry
        /// only when subtype or taskId differ; recommended cards absent locally are appended at the
        /// end. A cardId repeated in the recommended list makes Add throw.
        /// </summary>
        protected void MergeClouldRecConfig(List<ConfigData> cloudConfig, out List<ConfigData> resultData)
        {
            Dictionary<string, ConfigData> oldConfig = new Dictionary<string, ConfigData>();
            foreach (ConfigData config in cloudConfig)
            {

                oldConfig.Add(config.cardId, config);

            }
            resultData = new List<ConfigData>();
            // Positions are refreshed before comparing with the recommended ones.
            m_configDatas.UpdatePosit();
            //只更新存在的卡片
            foreach (ConfigData config in m_configDatas.configDatas)
            {
                if (oldConfig.ContainsKey(config.cardId))
                {
                    ConfigData a = oldConfig[config.cardId];
                    // Only subtype and taskId differences count; a different posit or spec alone
                    // keeps the local entry.
                    if (config.subtype != a.subtype || config.taskId != a.taskId)
                    {
                        // A positive result gives the recommended entry zIndex 2, zero or negative
                        // gives -1.
                        int comparRet = NS_Controls.CardPanel.comparStringposit(config.posit, a.posit);
                        if (comparRet > 0)
                        {
                            a.zIndex = 2;
                        }
                        else
                        {
                            a.zIndex = -1;
                        }
                        resultData.Add(a);
                    }
                    else
                    {
                        resultData.Add(config);
                    }
                    // Removed so that only recommended cards missing from the layout remain for
                    // the final loop.
                    oldConfig.Remove(config.cardId);

                }
                else
                {
                    resultData.Add(config);
                }
            }
            foreach (KeyValuePair<string, ConfigData> kv in oldConfig)
            {
                resultData.Add(kv.Value);
            }

        }

        /// <summary>
        /// Adds or overwrites a cloud entry for every service with status "1", user list first and
        /// then recommended list, so a recommended entry wins for a shared ability id. Entries for
        /// other statuses are left as stored, not removed.
        /// </summary>
        public void updateLocalCloudData(ServiceFlow serviceFlow)
        {
            if (null == serviceFlow)
            {
                return;
            }
            FlowService[] userService = serviceFlow.userServiceList;
            if (null != userService)
            {
                foreach (FlowService flowService in userService)
                {
                    if (flowService.status != "1")
                    {
                        continue;
                    }

                    m_cloudCardConfig[flowService.abilityId] = new CloudCardConfig()
                    {
                        abilityId = flowService.abilityId,
                        spec = flowService.spec,
                        subtype = flowService.subType,
                        taskid = flowService.taskId
                    };
                }
            }
            FlowService[] recServiceList = serviceFlow.recServiceList;
            if(null != recServiceList)
            {
                foreach (FlowService flowService in recServiceList)
                {
                    if (flowService.status != "1")
                    {
                        continue;
                    }
                    m_cloudCardConfig[flowService.abilityId] = new CloudCardConfig()
                    {
                        abilityId = flowService.abilityId,
                        spec = flowService.spec,
                        subtype = flowService.subType,
                        taskid = flowService.taskId
                    };
                }
            }
            
           // The whole dictionary is written to UserConfig on every call, even when nothing
           // changed.
           UserConfig.getInstance().cloudCardConfig = JsonSerialization.ObjectToJson<Dictionary<string, CloudCardConfig>>(m_cloudCardConfig);
        }

        /// <summary>
        /// Merges recommended services into newConfig, creating it when null. A service matching an
        /// existing card id updates that entry; otherwise a new one is appended. Both get zIndex 2.
        /// Unlike FlowServiceToConfigData, status and empty ability ids are not filtered.
        /// </summary>
        public void LoadRecServiceList(List<FlowService> flowServices, ref List<ConfigData> newConfig)
        {
            if (null == flowServices)
            {
                return;
            }
            if (null == newConfig)
            {
                newConfig = new List<ConfigData>();
            }
            foreach (FlowService flowService in flowServices)
            {
                string cardposit = "";
                if (string.IsNullOrEmpty(flowService.position))
                {
                    cardposit = flowService.originalPosition;
                }
                else
                {
                    cardposit = flowService.position;
                }
                if (string.IsNullOrEmpty(flowService.spec))
                {
                    // Written back into the service object, e.g. position "2-12" sets spec "2*2".
                    flowService.spec = GetSpecByPosit(cardposit);
                }
                bool isexists = false;
                foreach (ConfigData config in newConfig)
                {
                    // Mapped so that the ability id of weather or logistics matches the BUILTIN
                    // card id.
                    if (config.cardId == GetCardId(flowService.abilityId))
                    {
                        isexists = true;
                        config.posit = cardposit;
                        config.spec = flowService.spec;
                        config.subtype = flowService.subType;
                        config.taskId = flowService.taskId;
                        config.zIndex = 2;
                        break;
                    }
                }
                if (!isexists)
                {
                    newConfig.Add(new ConfigData()
                    {
                        cardId = GetCardId(flowService.abilityId),
                        spec = flowService.spec,
                        subtype = flowService.subType,
                        posit = cardposit,
                        taskId = flowService.taskId,
                        zIndex = 2
                    });
                }
            }
        }

        /// <summary>
        /// Builds upload coordinates from card and position pairs, mapping card ids to ability ids
        /// and taking subtype and task id from the cloud dictionary, else "1" and "".
        /// </summary>
        public void ConfigDataToFlowServiceCoordinate(out List<FlowServiceCoordinate> flowServiceCoordinates, List<KeyValuePair<Card, string>> cards)
        {
            flowServiceCoordinates = new List<FlowServiceCoordinate>();
            int idx = 1;
            foreach (KeyValuePair<Card, string> card in cards)
            {
                string subtype = "1";
                string taskid = "";
                if (null != m_cloudCardConfig && m_cloudCardConfig.ContainsKey(GetAbilityId(card.Key.m_cardID)))
                {
                    CloudCardConfig clouddata = m_cloudCardConfig[GetAbilityId(card.Key.m_cardID)];
                    subtype = clouddata.subtype;
                    taskid = clouddata.taskid;
                }
                flowServiceCoordinates.Add(new FlowServiceCoordinate()
                {
                    abilityId = GetAbilityId(card.Key.m_cardID),
                    position = card.Value,
                    abilityType = "101",
                    abilityFrom = "1",
                    subType = subtype,
                    taskId = taskid
                });
                ++idx;
            }
        }

        /// <summary>
        /// Same conversion over the live layout, sending each entry's posit as its position; this
        /// is what PushUserServiceListToClould uploads.
        /// </summary>
        public void ConfigDataToFlowServiceCoordinate(out List<FlowServiceCoordinate> flowServiceCoordinates)
        {
            flowServiceCoordinates = new List<FlowServiceCoordinate>();
            int idx = 1;
            foreach (ConfigData data in m_configDatas.configDatas)
            {
                string subtype = "1";
                string taskid = "";
                if(null != m_cloudCardConfig && m_cloudCardConfig.ContainsKey(GetAbilityId(data.cardId))){
                    CloudCardConfig clouddata = m_cloudCardConfig[GetAbilityId(data.cardId)];
                    subtype = clouddata.subtype;
                    taskid = clouddata.taskid;
                }

                flowServiceCoordinates.Add(new FlowServiceCoordinate()
                {
                    abilityId = GetAbilityId(data.cardId),
                    position = data.posit,
                    abilityType = "101",
                    abilityFrom = "1",
                    subType = subtype,
                    taskId = taskid
                });
                ++idx;
            }

        }
        
        
        /// <summary>
        /// Converts cloud services with status "1" and a non-empty ability id into layout entries
        /// with zIndex 1, filling position from originalPosition and spec from the position when
        /// empty. Example: position "3-1234" with no spec gives "2*4".
        /// </summary>
        public void FlowServiceToConfigData(List<FlowService> flowServices, out List<ConfigData> newConfig)
        {
            newConfig = new List<ConfigData>();
            foreach (FlowService flowService in flowServices)
            {
                if (flowService.status != "1")
                {
                    continue;
                }
                string abilityId = flowService.abilityId;
                if (string.IsNullOrEmpty(abilityId)) continue;
                string cardId = GetCardId(abilityId);
                string posit = flowService.position;
                if (string.IsNullOrEmpty(posit))
                {
                    posit = flowService.originalPosition;
                }
                string spec = flowService.spec;
                if (string.IsNullOrEmpty(spec))
                {
                    spec = GetSpecByPosit(posit);
                }
                newConfig.Add(new ConfigData()
                {
                    cardId = cardId,
                    spec = spec,
                    posit = posit,
                    subtype = flowService.subType,
                    taskId = flowService.taskId,
                    zIndex = 1
                });
            }
        }

        /// <summary>
        /// Only weather and logistics have ability ids that differ from their card ids; any other
        /// id, null included, is returned as is.
        /// </summary>
        public static string GetAbilityId(string cardID) {
            switch(cardID )
            {
                case "BUILTIN_WEATHER":
                    return "Intelligent_weather_pc";
                case "BUILTIN_LOGISTICS":
                    return "Intelligent_express_pc";
                default:
                    return cardID;
            }
        }
        /// <summary>
        /// Inverse of GetAbilityId for the same two ids; others pass through.
        /// </summary>
        public static string GetCardId(string abilityId)
        {
            switch (abilityId)
            {
                case "Intelligent_weather_pc":
                    return "BUILTIN_WEATHER";
                case "Intelligent_express_pc":
                    return "BUILTIN_LOGISTICS";
                default:
                    return abilityId;
            }
        }
        /// <summary>
        /// True only when both objects and their card ids are non-empty and the ids are equal by
        /// ordinal comparison; each failure is logged.
        /// </summary>
        private static bool ConfigEquelCard(CardData carddata, ConfigData config)
        {
            if (null == carddata || config==null)
            {
                sm_log.Info("config is null");
                return false;
            }
            if (String.IsNullOrEmpty(carddata.cardId) || string.IsNullOrEmpty(config.cardId))
            {
                sm_log.Info("cardId is null");
                return false;
            }
            return (config.cardId.Equals(carddata.cardId));
        }
        /// <summary>
        /// Picks the card whose spec matches the entry; if none does, falls back to the first card
        /// and logs its spec. Returns null when ids differ or the card list is null or empty.
        /// </summary>
        public static Card GetCardByConfig(CardData carddata, ConfigData config)
        {
            if (ConfigEquelCard(carddata, config) == false)
            {
                return null;
            }
            Card card = null;
            if(null == carddata.Cards || carddata.Cards.Count() <=0)
            {
                return null;
            }
            foreach (Card o in carddata.Cards)
            {
                if (config.spec == o.GetSpec())
                {
                    card = o;
                    break;
                }
            }
            if (card == null)
            {
                card = carddata.Cards[0];
                sm_log.Info("can not find card use spec:" + card.GetSpec());
            }
            return card;
            
        }
        /// <summary>
        /// Converts the older format: a JSON list of DLL names, optionally followed by "[Version]"
        /// and a time. Each known name becomes an entry at "n-1234" with spec "2*4", and the result
        /// is written in V1 form.
        /// </summary>
        public void ReadConfigV0()
        {
            DateTime vertime = defaultVersion;
            sm_log.Info("readconfig V0");
            string cardIndex = "";
            try
            {
                string usrId = IPC_Base.GetCurrentUserId();
                string staticusrId = IPC_Base.GetCurrentSite().ToString();
                // Uses the bare-id existence check, matching the old key without the V1 suffix.
                string strUsrId = GlobalTools.GetUserConfigConfirmUsrId(usrId, staticusrId, RegeditConfigData.getInstance().checkExists);
                cardIndex = RegeditConfigData.getInstance().getCardIndex(strUsrId, staticusrId);
            }
            catch
            {
                sm_log.Info("readconfig failed");
            }
            // Example: "X[Version]T" gives list "X" and time T; T is parsed in invariant culture
            // and a parse failure keeps the baseline time. Segments after the second are ignored.
            if(cardIndex.Contains("[Version]"))
            {
                string[] sepcs = cardIndex.Split(new string[] { "[Version]" }, StringSplitOptions.None);
                if(null == sepcs || 0 == sepcs.Length)
                {
                    cardIndex = "";
                }
                else
                {
                    if (sepcs.Length >= 2)
                    {
                        string strvertime = sepcs[1];
                        try
                        {
                            DateTime vertimetmp = DateTime.Parse(strvertime, CultureInfo.InvariantCulture);
                            vertime = vertimetmp;
                        }
                        catch
                        {

                        }
                    }
                    cardIndex = sepcs[0];
                }
                
            }
            // A missing or failed read falls back to the template JSON.
            if(string.IsNullOrEmpty(cardIndex))
            {
                cardIndex = defaultConfig;
            }
            List<DllNameAndCardName> nameandIndex = JsonSerialization.JsonToObject<List<DllNameAndCardName>>(cardIndex);
            if (null == nameandIndex)
            {
                return;
            }
            // The layout is cleared only after the JSON parsed.
            m_configDatas.configDatas.Clear();
            int tmpIndex = 1;
            // n counts every entry with a DLL name, known or not. Example: weather, an unknown
            // name, doc gives weather at "1-1234" and doc at "3-1234".
            foreach (DllNameAndCardName idx in nameandIndex)
            {
                string dllname = GetDllName(idx.DllName);
                if (string.IsNullOrEmpty(dllname))
                {
                    continue;
                }
                if (dllnames_cardId.ContainsKey(dllname))
                {
                    string cardId = dllnames_cardId[dllname];
                    m_configDatas.configDatas.Add(new ConfigData()
                    {
                        cardId = cardId,
                        posit = tmpIndex + "-1234",
                        spec = "2*4",
                        subtype = "1"
                    }) ;
                }
                ++tmpIndex;
            }
            // Stamps a fixed version string rather than the running one.
            m_configDatas.HiboardVersion = "11.1.3.300";
            m_configDatas.modifiedtime = vertime;
            WriteConfig();
        }

        /// <summary>
        /// Existence test with the V1 suffix, passed as the callback GetUserConfigConfirmUsrId uses
        /// to pick the id.
        /// </summary>
        private bool CheckIndexConfigExists(string strUserId,string strSit)
        {
            return NS_CardTools.RegeditConfigData.getInstance().checkExists(strUserId + configVersion, strSit);
        }
        /// <summary>
        /// Loads the V1 JSON under the resolved user id; a failed parse keeps the current layout,
        /// and any exception is only logged.
        /// </summary>
        public void ReadConfigV1()
        {
            sm_log.Info("readconfig V1");
            string cardIndex = "";
            try
            {
                string usrId = IPC_Base.GetCurrentUserId();
                string staticusrId = IPC_Base.GetCurrentSite().ToString();
                string strUsrId = GlobalTools.GetUserConfigConfirmUsrId(usrId, staticusrId, CheckIndexConfigExists);
                cardIndex = RegeditConfigData.getInstance().getCardIndex(strUsrId + configVersion, staticusrId);
                m_configDatas = JsonSerialization.JsonToObject<ConfigDatas>(cardIndex) ?? m_configDatas;
                // When the current user id is set but the resolved id is empty, the JSON read
                // under the empty id is also stored under the user's own key.
                if (!string.IsNullOrEmpty(usrId) && string.IsNullOrEmpty(strUsrId))
                {
                    RegeditConfigData.getInstance().setCardIndex(usrId + configVersion, cardIndex, staticusrId);
                }
            }
            catch
            {
                sm_log.Info("ReadConfigV1 failed");
            }
            
        }

        /// <summary>
        /// Serialization sits outside the try, so its exceptions reach the caller; storage failures
        /// are logged and return false.
        /// </summary>
        public bool WriteConfig(ConfigDatas datas)
        {
            string strJson = JsonSerialization.ObjectToJson<ConfigDatas>(datas);
            try
            {
                string usrId = IPC_Base.GetCurrentUserId();
                string staticusrId = IPC_Base.GetCurrentSite().ToString();
                string strUsrId = GlobalTools.GetUserConfigConfirmUsrId(usrId, staticusrId, CheckIndexConfigExists);
                RegeditConfigData.getInstance().setCardIndex(strUsrId + configVersion, strJson, staticusrId);
            }
            catch
            {
                sm_log.Info("writeconfig failed");
                return false;
            }
            return true;
        }

        private bool IsConfigExistsV0()
        {
            string usrId = IPC_Base.GetCurrentUserId();
            string staticusrId = IPC_Base.GetCurrentSite().ToString();
            string strUsrId = GlobalTools.GetUserConfigConfirmUsrId(usrId, staticusrId, RegeditConfigData.getInstance().checkExists);
            return RegeditConfigData.getInstance().checkExists(strUsrId, staticusrId);
        }

        public bool IsConfigExistsV1()
        {
            string usrId = IPC_Base.GetCurrentUserId();
            string staticusrId = IPC_Base.GetCurrentSite().ToString();
            string strUsrId = GlobalTools.GetUserConfigConfirmUsrId(usrId, staticusrId, CheckIndexConfigExists);
            return RegeditConfigData.getInstance().checkExists(strUsrId + configVersion, staticusrId);
        }

        /// <summary>
        /// Builds one layout entry per card and position pair through
        /// ConfigData.GetConfigDataByCard, passing the cloud entry for its ability id or null.
        /// </summary>
        public void GetConfigByCardPosit(List<KeyValuePair<Card, string>> card_posits, out List<ConfigData> configDatas)
        {
            configDatas = new List<ConfigData>();
            foreach (KeyValuePair<Card, string> o in card_posits)
            {
                CloudCardConfig cloudCardConfig = null;
                string abilityid = GetAbilityId(o.Key.m_cardID);
                if (null != m_cloudCardConfig && m_cloudCardConfig.ContainsKey(abilityid))
                {
                    cloudCardConfig = m_cloudCardConfig[abilityid];
                }
                configDatas.Add(ConfigData.GetConfigDataByCard(o.Key, o.Value,cloudCardConfig));
            }
        }

        /// <summary>
        /// Asks the cloud to delete personal data on a worker thread; failures and error codes are
        /// only logged.
        /// </summary>
        public static void DelPersonalData()
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                StringBuilder returnData = new StringBuilder(BufSize.BufSize_512B);
                bool ret = IPC_Public.DelPersonalData(returnData, returnData.Capacity);
                if(!ret)
                {
                    sm_log.Info("DelPersonalData failed");
                    return;
                }
                DelPersonalDataResponse delcloudret = JsonSerialization.JsonToObject<DelPersonalDataResponse>(returnData.ToString());
                if(delcloudret.code != IPC_Public.SUCCESS_CODE)
                {
                    sm_log.Info("DelPersonalDataResponse erro desc is:" + delcloudret.desc); 
                }
            };
            // Runs after DoWork however it ended, so a forced pull, ignoring the ten-minute limit,
            // follows every attempt.
            worker.RunWorkerCompleted += (sender, e) =>
            {
                GetInstance().PullUserServiceListToClould(true);
            };
            worker.RunWorkerAsync();
            
        }

        

        
        /// <summary>
        /// Spec from the length of the text after the first '-': 1 gives "1*2", 2 gives "2*2", any
        /// other length "2*4". Example: "2-1" gives "1*2", "5-123" gives "2*4"; empty input or no
        /// '-' gives null.
        /// </summary>
        public static string GetSpecByPosit(string posit)
        {
            if (string.IsNullOrEmpty(posit))
            {
                return null;
            }
            string[] strs =  posit.Split(new char[] { '-' });
            if(strs.Count() < 2)
            {
                return null;
            }
            switch (strs[1].Length)
            {
                case 1:
                    return "1*2";
                case 2:
                    return "2*2";
                case 4:
                    return "2*4";
                default:
                    return "2*4";
            }
        }
    }
}
