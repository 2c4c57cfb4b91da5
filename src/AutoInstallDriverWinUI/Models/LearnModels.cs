/*
 * Plain data models for a catalog of reference items, their documentation links and the groups
 * that hold them. Scalar properties raise no change notifications, but Docs, RelatedControls and
 * Items are ObservableCollections, so adding or removing entries does notify bound lists. String
 * properties have no initializers and stay null until set.
 */
using System;
using System.Collections.ObjectModel;


namespace AutoInstallDriverWinUI.Models
{
    /// <summary>
    /// 表示Learn中的参考项数据模型。
    /// </summary>
    public class ControlInfoDataItem
    {
        public string UniqueId { get; set; }
        public string Title { get; set; }
        public string[] BaseClasses { get; set; }
        public string ApiNamespace { get; set; }
        public string Subtitle { get; set; }
        public string Description { get; set; }

        public string ImagePath { get; set; }

        public string IconGlyph { get; set; }
        public string BadgeString { get; set; }

        public string Content { get; set; }
        public bool IsNew { get; set; }
        public bool IsUpdated { get; set; }
        public bool IsPreview { get; set; }

        public ObservableCollection<ControlInfoDocLink> Docs { get; set; }
        public ObservableCollection<string> RelatedControls { get; set; }

        public bool IncludedInBuild { get; set; }
        public string SourcePath { get; set; }

        /// <summary>
        /// Returning Title lets a list show the item without a data template; a null Title yields
        /// null.
        /// </summary>
        public override string ToString()
        {
            return Title;
        }
    }

    /// <summary>
    /// Learn的参考，相关内容链接的模型
    /// </summary>
    /// <param name="title">链接的文本</param>
    public class ControlInfoDocLink(string title, string uri)
    {
        /// <summary>
        /// The primary-constructor parameters seed these properties, which stay settable
        /// afterwards.
        /// </summary>
        public string Title { get; set; } = title;
        public string Uri { get; set; } = uri;
    }

    /// <summary>
    /// 表示分组中的项集合的数据模型。
    /// </summary>
    public class ControlInfoDataGroup
    {
        public string UniqueId { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Description { get; set; }
        public string ImagePath { get; set; }

        public string IconGlyph { get; set; }

        public string ApiNamespace { get; set; }
        public bool IsSpecialSection { get; set; }

        public string Folder { get; set; }

        /// <summary>
        /// 获取Items
        /// </summary>
        public ObservableCollection<ControlInfoDataItem> Items { get; set; }

        /// <summary>
        /// As with items, a group is displayed as its Title.
        /// </summary>
        public override string ToString()
        {
            return Title;
        }
    }
}
