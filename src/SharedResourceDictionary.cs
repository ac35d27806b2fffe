/*
 * Makes each dictionary URI load only once per process. The first instance given a URI loads it
 * and records itself in a static map under that URI. Every later instance with an equal URI merges
 * that recorded instance instead of loading again. In design mode the setter writes the base
 * Source directly and the getter reads it back, so the shared map is bypassed there. No shown code
 * removes entries from the map.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// リソース辞書クラス
    /// 同じソースの辞書を共有して重複読み込みを避ける
    /// </summary>
    public class SharedResourceDictionary : ResourceDictionary
    {
        private static readonly Dictionary<Uri, ResourceDictionary> _SharedDictionaries;

        /// <summary>
        /// 共有辞書
        /// </summary>
        public static Dictionary<Uri, ResourceDictionary> SharedDictionaries
        {
            get { return _SharedDictionaries; }
        }

        /// <summary>
        /// デザインモードか
        /// </summary>
        private static bool IsInDesignMode
        {
            get
            {
                // Reads the default value of the designer's IsInDesignMode metadata for
                // FrameworkElement, and the designer is what changes that default.
                return (bool)DependencyPropertyDescriptor
                              .FromProperty(DesignerProperties.IsInDesignModeProperty, typeof(FrameworkElement))
                              .Metadata
                              .DefaultValue;
            }
        }

        private Uri _sourceUri;

        /// <summary>
        /// 辞書ファイルパス
        /// </summary>
        public new Uri Source
        {
            get
            {
                // In design mode the URI lives in base.Source, because the design-mode setter path
                // does not fill _sourceUri.
                if (IsInDesignMode)
                {
                    return base.Source;
                }

                return _sourceUri;
            }
            set
            {
                if (IsInDesignMode)
                {
                    try
                    {
                        if (value != null)
                        {
                            if (value.IsWellFormedOriginalString())
                            {
                                // A new Uri is built from the original string. If that throws, the
                                // setter returns without storing anything, while a null or
                                // malformed value falls through to the normal path below.
                                base.Source = new Uri(value.OriginalString);
                                return;
                            }
                        }
                    }
                    catch
                    {
                        return;
                    }
                }

                // The URI is stored before the null check, so after a null assignment the getter
                // also returns null.
                _sourceUri = value;

                if (value == null)
                {
                    return;
                }

                // The map compares Uri values for equality. A malformed URI is still recorded, so
                // later users of it merge an instance that loaded nothing.
                if (!_SharedDictionaries.ContainsKey(value))
                {
                    if (value.IsWellFormedOriginalString())
                    {
                        base.Source = value;
                    }

                    _SharedDictionaries.Add(value, this);
                }
                else
                {
                    // The merge adds the first instance itself rather than a copy, so all users
                    // share one set of resource objects.
                    MergedDictionaries.Add(_SharedDictionaries[value]);
                }
            }
        }

        public SharedResourceDictionary()
        {
        }

        static SharedResourceDictionary()
        {
            _SharedDictionaries =
                new Dictionary<Uri, ResourceDictionary>();
        }
    }
}
