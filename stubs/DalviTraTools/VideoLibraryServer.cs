// 替身：在线视频库服务器无法获得。这里在本进程内按 VideoLibrary.json 回答每个请求：
// 按给出的每个 id 过滤（0为全部），标题中查找搜索文字，从第0页分页，稍后在界面线程回调。
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DalviTra
{
    public class ConditionData
    {
        public int id { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// 学段，children 为其年级
    /// </summary>
    public class SchoolSectionPeriodGradeData : ConditionData
    {
        public List<ConditionData> children { get; set; }
    }

    public class LearningPeriodGradeList
    {
        public List<SchoolSectionPeriodGradeData> school_section_list { get; set; }
    }

    public class CourseCatalogModel
    {
        public List<ConditionCatalogData> course_catalog_list { get; set; }
    }

    public class ConditionCatalogData
    {
        public int catalog_id { get; set; }
        public string name { get; set; }
        public string catalogType { get; set; }
    }

    public class Video
    {
        public string name { get; set; }
        public string url { get; set; }
    }

    /// <summary>
    /// 一个请求：地址、过滤条件、搜索文字与分页
    /// </summary>
    public class HttpParam
    {
        private string url;
        private Dictionary<string, int> filters = new Dictionary<string, int>();
        private string search;
        private int page;
        private int pageSize;

        /// <summary>
        /// 知识点视频库的学段年级
        /// </summary>
        public static HttpParam GetVideoPeriodGradeCondition()
        {
            return new HttpParam { url = "knowledge/condition" };
        }

        public static HttpParam GetVideoCatalogCondition(int gradeId, int resourceType, int subjectId)
        {
            return new HttpParam { url = "knowledge/catalog", filters = { ["grade_id"] = gradeId, ["resource_type"] = resourceType, ["subject_id"] = subjectId } };
        }

        public static HttpParam GetVideoInfoList(int page, int pageSize, int periodId, int catalogId, int gradeId, string search, int resourceType, int subjectId)
        {
            return new HttpParam
            {
                url = "knowledge/list",
                page = page,
                pageSize = pageSize,
                search = search,
                filters = { ["period_id"] = periodId, ["catalog_id"] = catalogId, ["grade_id"] = gradeId, ["resource_type"] = resourceType, ["subject_id"] = subjectId }
            };
        }

        /// <summary>
        /// 视频库的版本（含年级）与上下册
        /// </summary>
        public static HttpParam GetVideoPeriodGradeByEnglishCondition(int subjectId)
        {
            return new HttpParam { url = "english/condition", filters = { ["subject_id"] = subjectId } };
        }

        public static HttpParam GetVideoCatalogByEnglishCondition(int gradeId, int versionId, int subjectId, int bookType, int volumeId)
        {
            return new HttpParam
            {
                url = "english/catalog",
                filters = { ["grade_id"] = gradeId, ["book_version_id"] = versionId, ["subject_id"] = subjectId, ["book_type"] = bookType, ["volume_id"] = volumeId }
            };
        }

        public static HttpParam GetVideoByEnglishInfoList(int page, int pageSize, int bookType, int catalogId, int gradeId, string search, int volumeId, int versionId, int subjectId)
        {
            return new HttpParam
            {
                url = "english/list",
                page = page,
                pageSize = pageSize,
                search = search,
                filters = { ["book_type"] = bookType, ["catalog_id"] = catalogId, ["grade_id"] = gradeId, ["volume_id"] = volumeId, ["book_version_id"] = versionId, ["subject_id"] = subjectId }
            };
        }

        private static readonly JObject library = LoadLibrary();

        private static JObject LoadLibrary()
        {
            using (StreamReader reader = new StreamReader(typeof(HttpParam).Assembly.GetManifestResourceStream("VideoLibrary.json")))
            {
                return JObject.Parse(reader.ReadToEnd());
            }
        }

        /// <summary>
        /// 留下每个不为0的条件都相符的项；项里没有该字段时不受它限制
        /// </summary>
        private List<JToken> Filter(JToken items)
        {
            return items.Where(item => filters.All(f => f.Value == 0 || item[f.Key] == null || (int)item[f.Key] == f.Value)).ToList();
        }

        /// <summary>
        /// 服务器的回答；未知的请求抛出异常
        /// </summary>
        internal HttpResponse Answer()
        {
            string[] path = url.Split('/');
            JToken data = library[path[0]]?[path[1]];
            if (data == null)
            {
                throw new InvalidOperationException("未知的请求：" + url);
            }
            if (path[1] == "condition")
            {
                JObject condition = (JObject)data.DeepClone();
                foreach (JProperty list in condition.Properties())
                {
                    list.Value = new JArray(Filter(list.Value));
                }
                return new HttpResponse(condition, null);
            }
            List<JToken> found = Filter(data);
            if (path[1] == "catalog")
            {
                return new HttpResponse(new JArray(found), null);
            }
            if (!string.IsNullOrEmpty(search))
            {
                found = found.Where(item => ((string)item["name"]).IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            }
            Dictionary<string, object> paginator = new Dictionary<string, object>
            {
                ["total_count"] = found.Count,
                ["total_pages"] = (found.Count + pageSize - 1) / pageSize
            };
            return new HttpResponse(new JArray(found.Skip(page * pageSize).Take(pageSize)), paginator);
        }
    }

    public class HttpResponse
    {
        private readonly JToken data;

        internal HttpResponse(JToken data, Dictionary<string, object> paginator)
        {
            this.data = data;
            this.paginator = paginator;
        }

        /// <summary>
        /// 列表的分页：total_count、total_pages
        /// </summary>
        public Dictionary<string, object> paginator { get; }

        public T GetData<T>()
        {
            return data.ToObject<T>();
        }

        public List<T> GetListData<T>()
        {
            return data.ToObject<List<T>>();
        }

        public override string ToString()
        {
            return data.ToString(Formatting.None);
        }
    }

    public static class HttpHelper
    {
        /// <summary>
        /// 替身服务器在本进程内，总是可达
        /// </summary>
        public static bool IfNetworkReachable
        {
            get { return true; }
        }

        /// <summary>
        /// 请求在稍后的界面线程上回答；失败时调用 error，不静默时再提示
        /// </summary>
        public static void Post(HttpParam param, Action<string, HttpResponse> success, Action<string> error, bool isShowLoading = false, bool isSilent = false)
        {
            DispatcherHelper.BeginBackGroundInvoke(() =>
            {
                HttpResponse response;
                try
                {
                    response = param.Answer();
                }
                catch (Exception ex)
                {
                    LogHelper.Log(ex);
                    if (!isSilent)
                    {
                        TipManager.Tips("网络请求失败");
                    }
                    error(ex.Message);
                    return;
                }
                success(response.ToString(), response);
            });
        }
    }

    /// <summary>
    /// 编辑器的本地设置，保存在文件中，重启后仍在
    /// </summary>
    public static class ConfigParam
    {
        private static readonly string ConfigFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DalviTra", "config.json");
        private static Dictionary<string, string> values;

        public static string Get(string key)
        {
            return Values.TryGetValue(key, out string value) ? value : null;
        }

        public static void Set<T>(string key, T value)
        {
            Values[key] = Convert.ToString(value);
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFile));
            File.WriteAllText(ConfigFile, JsonConvert.SerializeObject(Values));
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(ConfigFile) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(ConfigFile)) : new Dictionary<string, string>();
                }
                return values;
            }
        }
    }
}

// 视频库面板另外引用的命名空间：放入只有它用到的类型
namespace DalviTraModel
{
    public class VersionModel : DalviTra.ConditionData
    {
        public int book_type { get; set; }
        public List<DalviTra.ConditionData> grade_list { get; set; }
    }
}

namespace DalviTraSmart.Model
{
    public class VersionGradeVolumeModel
    {
        public List<DalviTraModel.VersionModel> book_version_list { get; set; }
        public List<DalviTra.ConditionData> volume_list { get; set; }
    }
}

namespace Module.Core
{
    /// <summary>
    /// 登录的用户来自登录服务，不在此重建，保持为空
    /// </summary>
    public static class UserInfo
    {
        public static DalviTraTools.UserModel User { get; }
    }
}

namespace DalviTraTools
{
    public class UserModel
    {
        /// <summary>
        /// 用户的教材版本
        /// </summary>
        public int edition_id { get; set; }
    }
}

namespace DalviTraManager
{
    /// <summary>
    /// 编辑器的帮助类，面板静态引用它，但不调用其中成员
    /// </summary>
    public static class Helper
    {
    }
}
