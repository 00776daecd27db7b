/*
 * View model for a video library dialog that filters a remote video list by section, grade and
 * catalog, searches it by text, and pages through the results. Picking a section fills the grade
 * list, and picking a grade requests that grade's catalogs. Changing the selected section, grade
 * or catalog, or searching, sets PageIndex, whose setter calls RequireVideo, so these paths all
 * end in one list request. Show makes the dialog visible, loads the section and grade conditions
 * from a cached JSON string and then from the server, and requests the current page. Results,
 * totals, status text and the loading and empty flags are bound properties that the HTTP callbacks
 * update.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows;

namespace DalviTra
{
    public class VideoLibraryDialogVM : BaseVM, ISolutionVM
    {

        /// <summary>
        /// Backing field for Instance; the constructor also writes it, so Instance returns the most
        /// recently constructed object.
        /// </summary>
        private static VideoLibraryDialogVM instance;

        /// <summary>
        /// Lazily creates an instance on first access when none has been constructed yet.
        /// </summary>
        public static VideoLibraryDialogVM Instance
        {
            get
            {
                return instance ?? (instance = new VideoLibraryDialogVM());
            }
        }

        public VideoLibraryDialogVM()
        {
            instance = this;
            Register(new List<object>() { LoginEvents.Logout });
        }

        /// <summary>
        /// Read again on every access from the editor's selected shape subject type, so each
        /// request uses the value current at call time.
        /// </summary>
        private int _subjectId => ShapesEditParams.PrepareEditorVM.SelectShapeSubjectTypeId;

        /// <summary>
        /// Starts true so the first RequireVideo call goes ahead; RequireVideo sets it false before
        /// posting, and every callback path sets it back to true.
        /// </summary>
        private bool _isRequestSuccess = true;

        /// <summary>
        /// Set by RequireVideo when it is called during a pending request; the callback clears it
        /// and runs RequireVideo once more, so several calls during one request collapse into a
        /// single follow-up.
        /// </summary>
        private bool _isRequestWaiting = false;

        #region 公用属性

        private Visibility isShow = Visibility.Collapsed;
        public Visibility IsShow
        {
            get { return isShow; }
            // The IsShowChangedEvent callback runs on every assignment, even when the value is
            // unchanged.
            set { 
                Set(ref isShow, value); 
                if (IsShowChangedEvent != null) IsShowChangedEvent();
            }
        }

        private bool showNext = false;
        public bool ShowNext
        {
            get { return showNext; }
            set { Set(ref showNext, value); }
        }

        private bool isShowLodingPic = false;
        public bool IsShowLodingPic
        {
            get { return isShowLodingPic; }
            set { Set(ref isShowLodingPic, value); }
        }

        private bool _isShowEmpty = false;
        public bool IsShowEmpty
        {
            get { return _isShowEmpty; }
            // Raises the change notification on every assignment, even an unchanged one.
            set
            {
                _isShowEmpty = value;
                RaisePropertyChanged("IsShowEmpty");
            }
        }

        #endregion

        /// <summary>
        /// 学段年级数据项
        /// </summary>
        private ObservableCollection<SchoolSectionPeriodGradeData> _schoolSectionPeriod;
        public ObservableCollection<SchoolSectionPeriodGradeData> SchoolSectionPeriod
        {
            get { return _schoolSectionPeriod; }
            set
            {
                _schoolSectionPeriod = value;
                RaisePropertyChanged("SchoolSectionPeriod");
            }
        }
        /// <summary>
        /// 选择的学段年级
        /// </summary>
        private SchoolSectionPeriodGradeData _selectedSchoolSectionPeriod;
        public SchoolSectionPeriodGradeData SelectedSchoolSectionPeriod
        {
            get { return _selectedSchoolSectionPeriod; }
            // A null value leaves GradeDataItem and SelectedGrade as they were; only the page is
            // reset.
            set
            {
                _selectedSchoolSectionPeriod = value;
                if (value != null)
                {
                    GradeDataItem = new ObservableCollection<ConditionData>(SelectedSchoolSectionPeriod.children);
                }
                // Going through the PageIndex setter issues a video request, so every section
                // change reloads results even when the page is already 0.
                PageIndex = 0;
                RaisePropertyChanged("SelectedSchoolSectionPeriod");
            }
        }

        /// <summary>
        /// 年级数据项
        /// </summary>
        private ObservableCollection<ConditionData> _gradeDataItem = null;
        public ObservableCollection<ConditionData> GradeDataItem
        {
            get { return _gradeDataItem; }
            set
            {
                _gradeDataItem = value;
                RaisePropertyChanged("GradeDataItem");
            }
        }
        /// <summary>
        /// 选择的年级
        /// </summary>
        private ConditionData _selectedGrade;
        public ConditionData SelectedGrade
        {
            get { return _selectedGrade; }
            set
            {
                // The field is set before the catalog request because RequireCatalogCondition
                // reads SelectedGrade.id; a null grade skips that request, which would otherwise
                // dereference it.
                _selectedGrade = value;
                if (value != null)
                {
                    RequireCatalogCondition(); //目录改变
                }
                // Resets to the first page, which reloads the video list through the PageIndex
                // setter.
                PageIndex = 0;
                RaisePropertyChanged("SelectedGrade");

            }
        }
        /// <summary>
        /// 课程目录数据项
        /// </summary>
        private ObservableCollection<CourseCatalogModel> _courseCatalog;
        public ObservableCollection<CourseCatalogModel> CourseCatalog
        {
            get { return _courseCatalog; }
            set
            {
                _courseCatalog = value;
                RaisePropertyChanged("CourseCatalog");
            }
        }
        private CourseCatalogModel _selectedCourseCatalog;
        public CourseCatalogModel SelectedCourseCatalog
        {
            get { return _selectedCourseCatalog; }
            set
            {
                _selectedCourseCatalog = value;
                // Copies the chosen course catalog's list into Catalog, or uses an empty list when
                // the selection is cleared.
                Catalog = _selectedCourseCatalog != null ? new ObservableCollection<ConditionCatalogData>(_selectedCourseCatalog.course_catalog_list) : new ObservableCollection<ConditionCatalogData>();
                RaisePropertyChanged("SelectedCourseCatalog");
            }
        }
        /// <summary>
        /// 目录数据项
        /// </summary>
        private ObservableCollection<ConditionCatalogData> _catalog;
        public ObservableCollection<ConditionCatalogData> Catalog
        {
            get { return _catalog; }
            set
            {
                _catalog = value;
                RaisePropertyChanged("Catalog");
            }
        }
        /// <summary>
        /// 选择的目录
        /// </summary>
        private ConditionCatalogData _selectedCatalog;
        public ConditionCatalogData SelectedCatalog
        {
            get { return _selectedCatalog; }
            set
            {
                _selectedCatalog = value;
                // Reloads from the first page with the new catalog; a null catalog is sent as
                // catalog id 0.
                PageIndex = 0;
                RaisePropertyChanged("SelectedCatalog");

            }
        }

        private string _courseCataLogStr = "目录";
        public string CourseCataLogStr
        {
            get { return _courseCataLogStr; }
            set { Set(ref _courseCataLogStr, value); }
        }

        private string _selectedCataLogStr ="目录";
        public string SelectedCataLogStr
        {
            get { return _selectedCataLogStr; }
            set { Set(ref _selectedCataLogStr, value); }
        }

        #region 分页

        /// <summary>
        /// 当前页
        /// </summary>
        private int pageIndex;
        /// <summary>
        /// Every assignment calls RequireVideo before the change is raised, even when the value is
        /// the same, so setting PageIndex is the single way the list gets reloaded.
        /// </summary>
        public int PageIndex
        {
            get { return pageIndex; }
            set
            {
                pageIndex = value;
                RequireVideo();
                RaisePropertyChanged("PageIndex");
            }
        }

        /// <summary>
        /// 总记录数
        /// </summary>
        private int totalCount;
        public int TotalCount
        {
            get { return totalCount; }
            set
            {
                Set(ref totalCount, value);
            }
        }
        /// <summary>
        /// 每页显示的记录数
        /// </summary>
        private int pageSize = 20;
        public int PageSize
        {
            get { return pageSize; }
            set
            {
                Set(ref pageSize, value);
            }
        }

        /// <summary>
        /// 总页数
        /// </summary>
        private int totalpages;
        /// <summary>
        /// Filled from the response paginator's total_pages value in RequireVideo.
        /// </summary>
        public int TotalPages
        {
            get { return totalpages; }
            set
            {
                Set(ref totalpages, value);
            }
        }
        #endregion


        /// <summary>
        /// 列表或者空白错误提示显示
        /// </summary>
        private string _statusText;
        public string StatusText
        {
            get { return _statusText; }
            set
            {
                _statusText = value;
                RaisePropertyChanged("StatusText");
            }
        }

        /// <summary>
        /// 视屏列表数据项
        /// </summary>
        private ObservableCollection<Video> _videoDataItem;
        public ObservableCollection<Video> VideoDataItem
        {
            get { return _videoDataItem; }
            set
            {
                _videoDataItem = value;
                RaisePropertyChanged("VideoDataItem");
            }
        }

        private string searchText ="";
        public string SearchText
        {
            get { return searchText; }
            set
            {
                // Ignoring equal assignments keeps a repeated value from restarting the debounce
                // timer.
                if (searchText == value) return;
                searchText = value;
                RaisePropertyChanged("SearchText");
                // Debounces typing by 400 ms under the key "VideoSearch"; an emptied box reloads
                // the list from the first page without the search text.
                TimerHelper.Deley(400, delegate
                {
                    if (SearchText == null | SearchText == "")
                    {
                        PageIndex = 0;
                    }
                    else
                    {
                        VideoSearch();
                    }

                }, "VideoSearch");
            }
        }

        RelayCommand searchButton;
        public RelayCommand SearchButton
        {
            get
            {
                if (searchButton == null)
                {
                    searchButton = new RelayCommand(VideoSearch, false);
                }
                return searchButton;
            }
        }

        /// <summary>
        /// Reloads from the first page with the current search text; it does nothing while the
        /// dialog is hidden, when the text is empty, or when HttpHelper reports no network.
        /// </summary>
        public void VideoSearch()
        {
            if (IsShow != Visibility.Visible) return;
            if (SearchText == null || SearchText.Equals(string.Empty) || SearchText.Equals(""))
            {
                return;
            }

            if (!HttpHelper.IfNetworkReachable)
            {
                return;
            }
            // The PageIndex setter sends SearchText along with the selected filters.
            PageIndex = 0;
        }

        private RelayCommand _closeSerchCommand;
        public RelayCommand CloseSerchCommand
        {
            get
            {
                return _closeSerchCommand ?? (_closeSerchCommand = new RelayCommand(
                () =>
                {
                    // Clearing the text runs the SearchText setter, and if the box was not already
                    // empty its debounce reloads the list without a search term.
                    SearchText = "";
                }, false));
            }
        }

        private RelayCommand<Video> _selectedVideoCommand;
        public RelayCommand<Video> SelectedVideoCommand
        {
            get
            {
                return _selectedVideoCommand ?? (_selectedVideoCommand = new RelayCommand<Video>(
                (data) =>
                {
                    // Hands the chosen video's url to ShapeFactory.VideoShapeWithUrl; the command
                    // parameter must be non-null because its url is read directly.
                    ShapeFactory.VideoShapeWithUrl(data.url);
                }, false));
            }
        }


        private RelayCommand<Video> _playVideoCommand;
        public RelayCommand<Video> PlayVideoCommand
        {
            get
            {
                return _playVideoCommand ?? (_playVideoCommand = new RelayCommand<Video>(
                (data) =>
                {
                    // Previews the video through the editor's play dialog instead of inserting it.
                    ShapesEditParams.PrepareEditorVM.ShowVideoPlayDialogVM(data.url);
                }, false));
            }
        }

        /// <summary>
        /// Loads the section and grade filter tree; it returns at once when the grade, section and
        /// catalog lists are all already set, so repeated Show calls skip this load.
        /// </summary>
        private void RequireCondition()
        {
            try
            {
                if (GradeDataItem != null && SchoolSectionPeriod != null && Catalog != null) return;
                // The loading indicator is cleared once cached data is applied or the request
                // finishes, whichever happens first.
                IsShowLodingPic = true;

                // Cached filter data is applied first so the dialog is usable offline or before
                // the request returns; the network result below then overwrites it and refreshes
                // the cache, also when the cache could not be read.
                string cachedJson = ConfigParam.Get("VideoVersionGradeJson_math");
                if (!string.IsNullOrEmpty(cachedJson))
                {
                    try
                    {
                        var localData = fastJSON.JSON.ToObject<LearningPeriodGradeList>(cachedJson);
                        // Applying data selects the first section and grade, and their setters
                        // request catalogs and videos.
                        SetSectionPeriodGradeData(localData);
                        IsShowLodingPic = false;
                    }
                    catch (Exception ex)
                    {
                        // A cache that cannot be parsed is only logged; the network request below
                        // still runs.
                        Console.WriteLine(ex);
                    }
                }

                HttpHelper.Post(HttpParam.GetVideoPeriodGradeCondition(),
                          (result, response) =>
                          {
                              try
                              {
                                  var data = response.GetData<LearningPeriodGradeList>();
                                  SetSectionPeriodGradeData(data);
                                  // Stored under the same key that is read above, so a later Show
                                  // can fill the filters before the server answers.
                                  ConfigParam.Set<string>("VideoVersionGradeJson_math", fastJSON.JSON.ToJSON(data));
                                  IsShowLodingPic = false;
                              }
                              catch (Exception ex)
                              {
                                  Console.WriteLine(ex);
                                  IsShowLodingPic = false;
                              }
                          },
                          (err) =>
                          {
                              IsShowLodingPic = false;
                          }, false, true);
            }
            catch (Exception)
            {
                IsShowLodingPic = false;
            }
        }

        /// <summary>
        /// Replaces the section list and selects the first section and its first grade. Each
        /// selection goes through setters that reset the page and request videos, and the grade
        /// also requests its catalogs. For example, sections A (grades 1, 2) and B give section A,
        /// grade list [1, 2] and grade 1. A null section list makes the ObservableCollection
        /// constructor throw, and both callers catch that.
        /// </summary>
        private void SetSectionPeriodGradeData(LearningPeriodGradeList data)
        {
            this.SchoolSectionPeriod = new ObservableCollection<SchoolSectionPeriodGradeData>(data.school_section_list);
            if (SchoolSectionPeriod != null && SchoolSectionPeriod.Count > 0)
            {
                this.SelectedSchoolSectionPeriod = this.SchoolSectionPeriod.FirstOrDefault();
            }
            if (this.SelectedSchoolSectionPeriod != null)
            {
                GradeDataItem = new ObservableCollection<ConditionData>(SelectedSchoolSectionPeriod.children);
            }
            if (GradeDataItem != null && GradeDataItem.Count > 0)
            {
                SelectedGrade = GradeDataItem[0];
            }
        }

        private void RequireCatalogCondition()
        {
            try
            {
                // Requests the catalogs for the selected grade with the value 204 and the current
                // subject id, the same values RequireVideo sends.
                HttpHelper.Post(HttpParam.GetVideoCatalogCondition(SelectedGrade.id, 204, _subjectId),
                        (result, response) =>
                        {
                            try
                            {
                                var data = response.GetListData<ConditionCatalogData>();
                                // Replaces the catalog list, then clears the chosen catalog and
                                // its label.
                                Catalog = new ObservableCollection<ConditionCatalogData>(data);
                                if (Catalog != null)
                                {
                                    SelectedCataLogStr = "目录";
                                    // Clearing the catalog goes through its setter, which reloads
                                    // videos from the first page without a catalog filter.
                                    SelectedCatalog = null;
                                }
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex);
                                IsShowLodingPic = false;
                            }
                        },
                        (err) =>
                        {
                            IsShowLodingPic = false;
                        }, false, true);
            }
            catch (Exception)
            {
                IsShowLodingPic = false;
            }
        }

        private void RequireVideo()
        {
            // _isRequestSuccess acts as an in-flight flag: a call made while a request is pending
            // is remembered and sent once that request ends, so the list follows the latest
            // filters and page.
            if (!_isRequestSuccess)
            {
                _isRequestWaiting = true;
                return;
            }
            // Without a section and grade, the dialog shows the empty state and sends no request;
            // the in-flight flag stays true so a later call can proceed.
            if (SelectedSchoolSectionPeriod == null || SelectedGrade == null)
            {
                StatusText = string.Empty;
                IsShowEmpty = true;
                return;
            }
            // Marked before posting so calls made while waiting are queued through
            // _isRequestWaiting.
            _isRequestSuccess = false;
            IsShowLodingPic = true;
            IsShowEmpty =false;
            // The old page is removed right away, so stale results are not shown while the new
            // page loads.
            VideoDataItem?.Clear();
            // Missing filters are sent as 0, and SearchText is sent as it is, which may be empty.
            HttpHelper.Post(HttpParam.GetVideoInfoList(PageIndex, pageSize, SelectedSchoolSectionPeriod == null ? 0 : SelectedSchoolSectionPeriod.id,
                SelectedCatalog == null ? 0 : SelectedCatalog.catalog_id, SelectedGrade == null ? 0 : SelectedGrade.id, SearchText, 204, _subjectId),
            (result, response) =>
            {
                try
                {
                    var data = response.GetListData<Video>();
                    VideoDataItem = new ObservableCollection<Video>(data);
                    if (response.paginator != null)
                    {
                        // When the response has no paginator, TotalCount and TotalPages keep their
                        // previous values.
                        TotalCount = Convert.ToInt32(response.paginator["total_count"]);
                        TotalPages = Convert.ToInt32(response.paginator["total_pages"]);
                    }

                    // The count in the status text is the number of items on this page, not
                    // TotalCount; for example, with PageSize 20 and 45 matches, a full page
                    // reports 20.
                    if (VideoDataItem == null || (VideoDataItem != null && VideoDataItem.Count == 0))
                    {
                        StatusText = string.Empty;
                        IsShowEmpty = true;
                    }
                    else
                    {
                        StatusText = "当前为您搜到相关结果" + VideoDataItem.Count + "个";
                    }

                    IsShowLodingPic = false;
                    _isRequestSuccess = true;
                }
                catch (Exception ex)
                {
                    // A response that cannot be read is shown like an empty result, with totals
                    // set to zero.
                    Console.WriteLine(ex);
                    StatusText = string.Empty;
                    IsShowLodingPic = false;
                    IsShowEmpty = true;
                    VideoDataItem?.Clear();
                    TotalCount = 0;
                    TotalPages = 0;
                    _isRequestSuccess = true;
                }
                // Sends the request that was queued while this one was pending, so the list
                // follows the latest filters.
                if (_isRequestWaiting)
                {
                    _isRequestWaiting = false;
                    RequireVideo();
                }
            },
            (err) =>
            {
                // A failed request leaves the same state as a response that could not be read,
                // then replays any queued call.
                StatusText = string.Empty;
                IsShowLodingPic = false;
                IsShowEmpty = true;
                VideoDataItem?.Clear();
                TotalCount = 0;
                TotalPages = 0;
                _isRequestSuccess = true;
                if (_isRequestWaiting)
                {
                    _isRequestWaiting = false;
                    RequireVideo();
                }
            }, false, true);
        }



        /// <summary>
        /// Opens the dialog. Calling it again skips the condition load once those lists exist and
        /// just reloads the current page.
        /// </summary>
        public void Show()
        {
            // Visibility must be set first because VideoSearch ignores calls while the dialog is
            // hidden.
            IsShow = Visibility.Visible;
            RequireCondition();
            // On a first show this may wait for a request that the setter chain from cached
            // condition data has already started.
            RequireVideo();
        }

        /// <summary>
        /// Invoked by the IsShow setter after the change notification, on every assignment.
        /// </summary>
        public IsShowChangedDelegate IsShowChangedEvent { get; set; }
    }
}
