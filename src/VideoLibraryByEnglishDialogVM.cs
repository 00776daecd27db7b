/*
 * Drives a video library dialog. It loads the version, grade and volume filters, fetches the
 * chapter catalog for the chosen filters, and pages through matching videos from the server.
 * Filter choices cascade through property setters: choosing a version fills the grades, and that
 * asks for the catalog. Grade, volume and catalog changes reset PageIndex to 0, and the PageIndex
 * setter itself sends the video request. Catalog and video requests each allow one call in flight
 * and replay one queued call when it ends. Several quick changes therefore end in a single request
 * for the latest state.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Module.Core;
using DalviTraModel;
using DalviTraSmart.Model;
using DalviTraTools;
using fastJSON;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using static DalviTraManager.Helper;

namespace DalviTra
{
    public class VideoLibraryByEnglishDialogVM : BaseVM, ISolutionVM
    {
        /// <summary>
        /// Creates the shared dialog model on first use. The constructor also assigns instance, so
        /// any model created with new becomes the one that Instance returns.
        /// </summary>
        public static VideoLibraryByEnglishDialogVM Instance
        {
            get
            {
                return instance ?? (instance = new VideoLibraryByEnglishDialogVM());
            }
        }
        /// <summary>
        /// Invoked on every IsShow assignment, even when the value does not change.
        /// </summary>
        public IsShowChangedDelegate IsShowChangedEvent { get; set; }

        private static VideoLibraryByEnglishDialogVM instance;
        private string promptText;
        private bool isShowGradeDropDownOpen = false;
        private bool isShowVolumeDropDownOpen = false;
        private bool isShowCataLogDropDownOpen = false;
        private int pageIndex;
        private int totalCount;
        private int totalpages;
        private bool showNext;
        private bool isShowLodingPic = false;
        private bool _isShowEmpty;
        private ObservableCollection<VersionModel> _versionData;
        private VersionModel _selectedVersionData;
        private ObservableCollection<ConditionData> _gradeDataItem;
        private ConditionData _selectedGrade;
        private ObservableCollection<ConditionData> _volumeData;
        private ConditionData _selectedVolumeData;
        /// <summary>
        /// Number of items asked for in each video request; the default is 20.
        /// </summary>
        private int pageSize = 20;
        private ObservableCollection<CourseCatalogModel> _courseCatalog;
        private CourseCatalogModel _selectedCourseCatalog;
        private ObservableCollection<ConditionCatalogData> _catalog;
        private ConditionCatalogData _selectedCatalog;
        private string _statusText;
        private ObservableCollection<Video> _videoDataItem;
        private RelayCommand searchButton;
        private RelayCommand _closeSerchCommand;
        private RelayCommand<Video> _selectedVideoCommand;
        private RelayCommand<Video> _playVideoCommand;



        public VideoLibraryByEnglishDialogVM()
        {
            instance = this;
        }
        /// <summary>
        /// 用于提示的文字
        /// </summary>
        public string PromptText
        {
            get
            {
                return promptText;
            }
            set
            {
                promptText = value;
                RaisePropertyChanged("PromptText");
            }
        }
        /// <summary>
        /// 年级可下拉
        /// </summary>
        public bool IsShowGradeDropDownOpen
        {
            get
            {
                return isShowGradeDropDownOpen;
            }
            set
            {
                isShowGradeDropDownOpen = value;
                RaisePropertyChanged("IsShowGradeDropDownOpen");
            }
        }
        /// <summary>
        /// 上下册可下拉
        /// </summary>
        public bool IsShowVolumeDropDownOpen
        {
            get
            {
                return isShowVolumeDropDownOpen;
            }
            set
            {
                isShowVolumeDropDownOpen = value;
                RaisePropertyChanged("IsShowVolumeDropDownOpen");
            }
        }
        /// <summary>
        /// 目录可下拉
        /// </summary>
        public bool IsShowCataLogDropDownOpen
        {
            get
            {
                return isShowCataLogDropDownOpen;
            }
            set
            {
                isShowCataLogDropDownOpen = value;
                RaisePropertyChanged("IsShowCataLogDropDownOpen");
            }
        }
        public int PageIndex
        {
            get
            {
                return pageIndex;
            }
            // Every assignment, even of the same value, sends a video request, or queues one while
            // a request is running, and only then notifies. The filter setters and the search
            // restart at the first page by assigning 0 here.
            set
            {
                pageIndex = value;
                RequireVideo();
                RaisePropertyChanged("PageIndex");
            }
        }
        public int TotalCount
        {
            get
            {
                return totalCount;
            }
            set
            {
                Set(ref totalCount, value);
            }
        }

        public int PageSize
        {
            get
            {
                return pageSize;
            }
            set
            {
                Set(ref pageSize, value);
            }
        }

        public int TotalPages
        {
            get
            {
                return totalpages;
            }
            set
            {
                Set(ref totalpages, value);
            }
        }

        private string _courseCataLogStr = "课程目录";

        public string CourseCataLogStr
        {
            get
            {
                return _courseCataLogStr;
            }
            set
            {
                Set(ref _courseCataLogStr, value);
            }
        }

        /// <summary>
        /// These are placeholder captions. GradeDataItem puts the grade, volume and catalog
        /// captions back to these values whenever a non-empty grade list arrives.
        /// </summary>
        private string _selectedGradeStr = "年级";

        public string SelectedGradeStr
        {
            get
            {
                return _selectedGradeStr;
            }
            set
            {
                Set(ref _selectedGradeStr, value);
            }
        }

        private string _selectedVolumeStr = "上下册";

        public string SelectedVolumeStr
        {
            get
            {
                return _selectedVolumeStr;
            }
            set
            {
                Set(ref _selectedVolumeStr, value);
            }
        }

        private string _selectedCataLogStr = "目录";

        public string SelectedCataLogStr
        {
            get
            {
                return _selectedCataLogStr;
            }
            set
            {
                Set(ref _selectedCataLogStr, value);
            }
        }

        /// <summary>
        /// Read from the editor's selected shape each time it is used, so every request carries the
        /// subject of the shape that is selected at that moment.
        /// </summary>
        private int _subjectId => ShapesEditParams.PrepareEditorVM.SelectShapeSubjectTypeId;
        private Visibility isShow = Visibility.Collapsed;

        public Visibility IsShow
        {
            get
            {
                // Visibility gates searching: VideoSearch does nothing unless the dialog is shown.
                return isShow;
            }
            set
            {
                Set<Visibility>(ref isShow, value);
                IsShowChangedEvent?.Invoke();
            }
        }
        public bool ShowNext
        {
            get
            {
                return showNext;
            }
            set
            {
                Set<bool>(ref showNext, value);
            }
        }
        public bool IsShowLodingPic
        {
            get
            {
                return isShowLodingPic;
            }
            set
            {
                Set<bool>(ref isShowLodingPic, value);
            }
        }
        public bool IsShowEmpty
        {
            get
            {
                return _isShowEmpty;
            }
            set
            {
                _isShowEmpty = value;
                RaisePropertyChanged("IsShowEmpty");
            }
        }
        public ObservableCollection<VersionModel> VersionData
        {
            get
            {
                return _versionData;
            }
            set
            {
                _versionData = value;
                RaisePropertyChanged("VersionData");
            }
        }
        public VersionModel SelectedVersionData
        {
            get
            {
                return _selectedVersionData;
            }
            set
            {
                _selectedVersionData = value;
                // A non-null version replaces the grade list with its grade_list, and that
                // assignment asks for the catalog. A null version keeps the old grades. In both
                // cases the list restarts at page 0.
                if (_selectedVersionData != null)
                {
                    GradeDataItem = new ObservableCollection<ConditionData>(value.grade_list);
                }
                PageIndex = 0;
                RaisePropertyChanged("SelectedVersionData");
            }
        }
        public ObservableCollection<ConditionData> GradeDataItem
        {
            get
            {
                return _gradeDataItem;
            }
            set
            {
                _gradeDataItem = value;
                // An empty grade list only replaces the collection. A non-empty one resets the
                // three captions and asks for the catalog for the current filters.
                if (value.Count > 0)
                {
                    SelectedGradeStr = "年级";
                    SelectedVolumeStr = "上下册";
                    SelectedCataLogStr = "目录";
                    RequireCatalogCondition();
                }
                RaisePropertyChanged("GradeDataItem");
            }
        }
        public ConditionData SelectedGrade
        {
            get
            {
                return _selectedGrade;
            }
            set
            {
                _selectedGrade = value;
                if (_selectedGrade != null)
                {
                    // Resetting the volume to VolumeData[0] runs the volume setter first, which
                    // itself asks for the catalog and for page 0. If those requests are still in
                    // flight, the two calls just below are queued. Each kind of request is then
                    // sent once more with the new grade and volume.
                    if (SelectedVolumeData != null)
                    {
                        SelectedVolumeData = VolumeData[0];
                    }
                    RequireCatalogCondition();
                    PageIndex = 0;
                    PromptText = string.Empty;
                }
                RaisePropertyChanged("SelectedGrade");
            }
        }
        public ObservableCollection<ConditionData> VolumeData
        {
            get
            {
                return _volumeData;
            }
            set
            {
                _volumeData = value;
                RaisePropertyChanged("VolumeData");
            }
        }
        public ConditionData SelectedVolumeData
        {
            get
            {
                return _selectedVolumeData;
            }
            set
            {
                _selectedVolumeData = value;
                // A null volume changes nothing else. A real volume reloads the catalog and
                // restarts the list at page 0.
                if (value != null)
                {
                    RequireCatalogCondition();
                    PageIndex = 0;
                    PromptText = string.Empty;
                }
                RaisePropertyChanged("SelectedVolumeData");
            }
        }
        public ObservableCollection<CourseCatalogModel> CourseCatalog
        {
            get
            {
                return _courseCatalog;
            }
            set
            {
                _courseCatalog = value;
                RaisePropertyChanged("CourseCatalog");
            }
        }
        public CourseCatalogModel SelectedCourseCatalog
        {
            get
            {
                return _selectedCourseCatalog;
            }
            set
            {
                _selectedCourseCatalog = value;
                // The chapter list is rebuilt from the chosen course's course_catalog_list, or
                // emptied when the course is cleared.
                Catalog = _selectedCourseCatalog != null ? new ObservableCollection<ConditionCatalogData>(_selectedCourseCatalog.course_catalog_list)
                    : new ObservableCollection<ConditionCatalogData>();
                RaisePropertyChanged("SelectedCourseCatalog");
            }
        }
        public ObservableCollection<ConditionCatalogData> Catalog
        {
            get
            {
                return _catalog;
            }
            set
            {
                _catalog = value;
                RaisePropertyChanged("Catalog");
            }
        }
        public ConditionCatalogData SelectedCatalog
        {
            get
            {
                return _selectedCatalog;
            }
            set
            {
                // Any assignment, null included, reloads the videos from page 0. The catalog
                // response assigns null here after each load, so a new catalog also brings a fresh
                // video list.
                _selectedCatalog = value;
                PageIndex = 0;
                RaisePropertyChanged("SelectedCatalog");
            }
        }
        public string StatusText
        {
            get
            {
                return _statusText;
            }
            set
            {
                _statusText = value;
                RaisePropertyChanged("StatusText");
            }
        }
        public ObservableCollection<Video> VideoDataItem
        {
            get
            {
                return _videoDataItem;
            }
            set
            {
                _videoDataItem = value;
                RaisePropertyChanged("VideoDataItem");
            }
        }
        private string searchText = "";
        public string SearchText
        {
            get { return searchText; }
            set
            {
                if (searchText != value)
                {
                    searchText = value;
                    RaisePropertyChanged("SearchText");

                    // Debounces typing: the search runs 400 ms after the last change, keyed
                    // "VideoSearch" so a newer keystroke replaces the pending one. Clearing the
                    // text reloads the list without it.
                    TimerHelper.Deley(400, () =>
                    {
                        // Text that is neither null nor empty goes through VideoSearch and its
                        // checks. Otherwise page 0 is reloaded directly, without the visibility
                        // and network checks.
                        if ((SearchText != null) & (SearchText != ""))
                        {
                            VideoSearch();
                        }
                        else
                        {
                            PageIndex = 0;
                        }
                    }, "VideoSearch");
                }
            }
        }
        public RelayCommand SearchButton
        {
            get
            {
                // The command is built on first use and reused after that.
                if (searchButton == null)
                {
                    searchButton = new RelayCommand(VideoSearch);
                }
                return searchButton;
            }
        }

        /// <summary>
        /// 搜索视频
        /// </summary>
        public void VideoSearch()
        {
            if (IsShow != Visibility.Visible)
            {
                return;
            }
            // With no network the call returns quietly. Otherwise restarting at page 0 makes the
            // PageIndex setter send the request with the current SearchText.
            if (!HttpHelper.IfNetworkReachable)
            {
                return;
            }
            PageIndex = 0;
        }
        public RelayCommand CloseSerchCommand
        {
            get
            {
                return _closeSerchCommand ?? (_closeSerchCommand = new RelayCommand(() =>
                {
                    // The empty text goes through the SearchText setter, so the debounced callback
                    // reloads the list without a text filter.
                    SearchText = "";
                }));
            }
        }
        public RelayCommand<Video> SelectedVideoCommand
        {
            get
            {
                return _selectedVideoCommand ?? (_selectedVideoCommand = new RelayCommand<Video>((data) =>
                {
                    // Builds a video shape from the url of the clicked item.
                    ShapeFactory.VideoShapeWithUrl(data.url);
                }));
            }
        }
        public RelayCommand<Video> PlayVideoCommand
        {
            get
            {
                return _playVideoCommand ?? (_playVideoCommand = new RelayCommand<Video>((data) =>
                {
                    // Only previews the video in the play dialog; this path builds no shape.
                    ShapesEditParams.PrepareEditorVM.ShowVideoPlayEnglishDialogVM(data.url);
                }));
            }
        }
        private RelayCommand mouseDownCataLogCommand;
        public RelayCommand MouseDownCataLogCommand
        {
            get
            {
                return mouseDownCataLogCommand ?? (mouseDownCataLogCommand = new RelayCommand(() =>
                {
                    // An id of 0 counts as no choice, which matches the placeholder that
                    // SetDefaultSelectData puts first. The grade is checked before the volume, so
                    // with neither chosen only the grade drop-down opens. The catalog drop-down
                    // opens only when both are real choices.
                    if ((SelectedGrade == null || 0.Equals(SelectedGrade.id)))
                    {
                        TipManager.Tips("请先选择年级");
                        IsShowCataLogDropDownOpen = false;
                        IsShowGradeDropDownOpen = true;
                    }
                    else if ((SelectedVolumeData == null || 0.Equals(SelectedVolumeData.id)))
                    {
                        TipManager.Tips("请先选择上下册");
                        IsShowVolumeDropDownOpen = true;
                        IsShowCataLogDropDownOpen = false;
                        return;
                    }
                    else
                    {
                        IsShowCataLogDropDownOpen = true;
                    }
                }));
            }
        }
        /// <summary>
        /// 获取各种条件
        /// </summary>
        void RequireCondition()
        {
            try
            {
                // Once the version, grade and volume lists all exist, both the cache and the
                // server are skipped. If any of them is still null, everything is loaded again.
                if (VersionData != null && GradeDataItem != null && VolumeData != null)
                {
                    return;
                }
                IsShowLodingPic = true;
                // The cached JSON fills the filters right away; the server response below then
                // replaces both the filters and the cache, also when the cache could not be read.
                string json = ConfigParam.Get("VideoVersionGradeJson_english");
                if (!string.IsNullOrEmpty(json))
                {
                    try
                    {
                        // A cache entry that fails to parse is only logged, and the loading
                        // picture stays on until the server answers.
                        var localData = JSON.ToObject<VersionGradeVolumeModel>(json);
                        SetVersionGradeData(localData);
                        IsShowLodingPic = false;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }
                }
                // The response goes through SetVersionGradeData again, so the version selection
                // and its cascade run a second time. The fresh data then overwrites the cached
                // JSON.
                HttpHelper.Post(HttpParam.GetVideoPeriodGradeByEnglishCondition(_subjectId), (result, response) =>
                {
                    try
                    {
                        VersionGradeVolumeModel data = response.GetData<VersionGradeVolumeModel>();
                        SetVersionGradeData(data);
                        IsShowLodingPic = false;
                        ConfigParam.Set("VideoVersionGradeJson_english", JSON.ToJSON(data));
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                        IsShowLodingPic = false;
                    }
                }, err =>
                {
                    // A failed request only hides the loading picture; any filters already filled
                    // from the cache stay in place.
                    IsShowLodingPic = false;
                });
            }
            catch (Exception)
            {
                // An exception thrown while reading the cache or posting the request only hides
                // the loading picture.
                IsShowLodingPic = false;
            }
        }

        /// <summary>
        /// 解析版本年级上下册数据
        /// </summary>
        /// <param name="dataModel"></param>
        private void SetVersionGradeData(VersionGradeVolumeModel dataModel)
        {
            VersionData = new ObservableCollection<VersionModel>(dataModel.book_version_list);
            // The version is chosen as follows: the user's edition_id when it is non-zero and in
            // the list, otherwise the first version. For example, edition_id 7 with versions [3,
            // 7] selects 7, while edition_id 9 or 0 selects 3. With no user the first version is
            // taken.
            if (VersionData != null && VersionData.Count > 0)
            {
                if (UserInfo.User != null)
                {
                    if (VersionData.Count(r => r.id == UserInfo.User.edition_id) > 0)
                    {
                        if (!0.Equals(UserInfo.User.edition_id))
                        {
                            SelectedVersionData = VersionData.FirstOrDefault(r => r.id == UserInfo.User.edition_id);
                        }
                        else
                        {
                            SelectedVersionData = VersionData[0];
                        }
                    }
                    else
                    {
                        SelectedVersionData = VersionData[0];
                    }
                }
                else
                {
                    SelectedVersionData = VersionData[0];
                }
            }
            // Volumes are assigned after the version. The catalog request that the version
            // selection starts therefore still sends the previous SelectedVolumeData, or 0 when no
            // volume has been chosen.
            VolumeData = new ObservableCollection<ConditionData>(dataModel.volume_list);
        }
        /// <summary>
        /// The two Success flags are true while no request of their kind is in flight, and each
        /// Waiting flag marks one pending replay. Several calls during one request all set the same
        /// flag, so only one replay follows.
        /// </summary>
        private bool _isCatalogRequestSuccess = true;
        private bool _isCatalogRequestWaiting = false;
        private bool _isRequestSuccess = true;
        private bool _isRequestWaiting = false;
        /// <summary>
        /// 获取课程目录条件
        /// </summary>
        void RequireCatalogCondition()
        {
            try
            {
                // A call made while a catalog request is in flight is sent again once it ends; every
                // response path, including errors, clears the flag so later calls can run.
                if (!_isCatalogRequestSuccess)
                {
                    _isCatalogRequestWaiting = true;
                    return;
                }
                _isCatalogRequestSuccess = false;
                // A grade or volume that is not chosen is sent as 0. The version's id and
                // book_type are read directly from SelectedVersionData.
                HttpHelper.Post(HttpParam.GetVideoCatalogByEnglishCondition(SelectedGrade == null ? 0 : SelectedGrade.id, SelectedVersionData.id, _subjectId, SelectedVersionData.book_type, SelectedVolumeData == null ? 0 : SelectedVolumeData.id), (result, response) =>
                {
                    try
                    {
                        List<ConditionCatalogData> data = response.GetListData<ConditionCatalogData>();
                        foreach (var item in data)
                        {
                            // Each chapter is tagged with the catalog type "english" before the
                            // list is shown.
                            item.catalogType = "english";
                        }
                        Catalog = new ObservableCollection<ConditionCatalogData>(data);
                        // Clearing the chapter choice goes through its setter, which reloads the
                        // videos from page 0.
                        SelectedCatalog = null;
                        _isCatalogRequestSuccess = true;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                        _isCatalogRequestSuccess = true;
                    }
                    // The replay reads the filters as they are at that moment, so it asks for the
                    // latest grade, version and volume, not the ones current when the call was
                    // queued.
                    if (_isCatalogRequestWaiting)
                    {
                        _isCatalogRequestWaiting = false;
                        RequireCatalogCondition();
                    }
                }, (err) =>
                {
                    _isCatalogRequestSuccess = true;
                    if (_isCatalogRequestWaiting)
                    {
                        _isCatalogRequestWaiting = false;
                        RequireCatalogCondition();
                    }
                });
            }
            catch (Exception)
            {
                _isCatalogRequestSuccess = true;
            }
        }
        void RequireVideo()
        {
            // Only one video request runs at a time; a page or filter change made during a request
            // is sent once that request ends.
            if (!_isRequestSuccess)
            {
                _isRequestWaiting = true;
                return;
            }
            _isRequestSuccess = false;
            StatusText = string.Empty;
            IsShowLodingPic = true;
            IsShowEmpty = false;
            // Filters that are not set are sent as 0, SearchText is sent as it stands, and
            // PageIndex with PageSize selects the page.
            HttpHelper.Post(HttpParam.GetVideoByEnglishInfoList(PageIndex, PageSize, SelectedVersionData == null ? 0 : SelectedVersionData.book_type,
                SelectedCatalog == null ? 0 : SelectedCatalog.catalog_id, SelectedGrade == null ? 0 : SelectedGrade.id, SearchText, SelectedVolumeData == null ? 0 : SelectedVolumeData.id,
                SelectedVersionData == null ? 0 : SelectedVersionData.id, _subjectId
                ), (result, response) =>
                {
                    try
                    {
                        List<Video> data = response.GetListData<Video>();
                        VideoDataItem = new ObservableCollection<Video>(data);

                        // The totals change only when the response has a paginator; otherwise the
                        // previous counts stay and also feed the status text.
                        if (response.paginator != null)
                        {
                            TotalCount = Convert.ToInt32(response.paginator["total_count"]);
                            TotalPages = Convert.ToInt32(response.paginator["total_pages"]);
                        }
                        // An empty page shows the empty state and no status text. Otherwise the
                        // status text reports TotalCount, the total over all pages. For example,
                        // page 0 of 20 items out of 57 matches reads 57.
                        if (VideoDataItem == null || (VideoDataItem != null && VideoDataItem.Count == 0))
                        {
                            StatusText = string.Empty;
                            IsShowEmpty = true;
                        }
                        else
                        {
                            StatusText = "当前为您搜到相关结果" + TotalCount + "个";
                        }
                        IsShowLodingPic = false;
                        _isRequestSuccess = true;
                    }
                    catch (Exception e)
                    {
                        // The list has been replaced only if parsing got that far. The counts,
                        // status text and loading picture are reset in either case.
                        Console.WriteLine(e);
                        StatusText = string.Empty;
                        IsShowLodingPic = false;
                        IsShowEmpty = true;
                        _isRequestSuccess = true;
                        TotalCount = 0;
                        TotalPages = 0;
                    }
                    if (_isRequestWaiting)
                    {
                        _isRequestWaiting = false;
                        RequireVideo();
                    }
                }, err =>
                {
                    _isRequestSuccess = true;
                    StatusText = string.Empty;
                    IsShowLodingPic = false;
                    IsShowEmpty = true;
                    TotalCount = 0;
                    TotalPages = 0;
                    // A failed request also empties the current list in place, which the
                    // parse-error path does not do.
                    VideoDataItem?.Clear();
                    if (_isRequestWaiting)
                    {
                        _isRequestWaiting = false;
                        RequireVideo();
                    }
                });
        }
        public void Show()
        {
            // IsShow is set before anything loads, so the VideoSearch calls made by the search
            // text and by the buttons are allowed from here on.
            IsShow = Visibility.Visible;
            // A search text left from before is cleared; the debounced callback then reloads the
            // list once more without it.
            SearchText = string.Empty;
            // When the filters are loaded, the version cascade already sends a video request. The
            // explicit RequireVideo that follows then either runs the same query or is queued
            // behind it.
            RequireCondition();
            RequireVideo();
        }
        /// <summary>
        /// Makes sure the grade list starts with an id-0 "年级" placeholder, which
        /// MouseDownCataLogCommand reads as no grade chosen. A missing version or grade list yields
        /// a list holding only the placeholder. Otherwise the placeholder is inserted into
        /// data.grade_list itself, so the version model keeps it; for example, grades [1, 2] become
        /// [0, 1, 2].
        /// </summary>
        private void SetDefaultSelectData(VersionModel data)
        {
            if (data == null || data?.grade_list == null)
            {
                GradeDataItem = new ObservableCollection<ConditionData>() { new ConditionData() { id = 0, name = "年级" } };
                return;
            }
            // A list that already holds id 0 is used as it is, so repeated calls never add a
            // second placeholder. Each non-empty assignment here also asks for the catalog.
            if (data.grade_list.Count(r => r.id == 0) > 0)
            {
                GradeDataItem = new ObservableCollection<ConditionData>(data.grade_list);
            }
            else
            {
                ConditionData defaultClass = new ConditionData()
                {
                    id = 0,
                    name = "年级"
                };
                data.grade_list.Insert(0, defaultClass);
                GradeDataItem = new ObservableCollection<ConditionData>(data.grade_list);
            }
        }
    }
}
