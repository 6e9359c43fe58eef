/*
 * Builds the list of object categories offered for picking shapes and other content. Each category
 * starts as a JSON string from ContentsLoader and is deserialized with Newtonsoft.Json. It is then
 * completed with a localized name, an icon path and per-item SVG markup.
 * GetObjectCategoryCollection uses ISupportFunctionService to decide which categories to load, and
 * DeserializeObject runs UpdateObjectCategoryInformation on each result. That update stamps every
 * ObjectData with its category Id and, when the JSON carried no SVG, asks the item's CreateSVGTag
 * for some. IsActivated separately reports whether a category is usable right now, from flags in
 * CanvasAccessUtil.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization.Json;
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using RenveLor.Resources;
using RenveLor.Resources.Controls;
using RenveLor.Resources.Strings;
using MvvmCross.ViewModels;
using Newtonsoft.Json;

namespace RenveLor.Core.DisplayObjects
{
    using Resources = RenveLor.Resources.Strings.Resources;
    /// <summary>
    /// Filled by deserialization, after which Name and Icon are overwritten from Type. Only for a
    /// type the update switch does not list do the JSON values for them survive.
    /// </summary>
    public class ObjectCategory : MvxNotifyPropertyChanged
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public MajorShapeTypes Type { get; set; }
        public List<ObjectSubCategory> SubCategories { get; set; }
        public string Icon { get; set; }

        /// <summary>
        /// Set to true by UpdateObjectCategoryInformation for every category loaded through this
        /// class, whatever the JSON held.
        /// </summary>
        public bool IsItemEnabled { get; set; }

        /// <summary>
        /// Computed on each read. Shape, Border and Logo are always active, each other listed type
        /// mirrors its CanvasAccessUtil flag at that moment, and any unlisted type reads as
        /// inactive.
        /// </summary>
        public bool IsActivated
        {
            get
            {
                switch (Type)
                {
                    case MajorShapeTypes.Shape:
                    case MajorShapeTypes.Border:
                    case MajorShapeTypes.Logo:
                        return true;
                    case MajorShapeTypes.Rhinestone:
                        return CanvasAccessUtil.ActivatedRhinestone;

                    case MajorShapeTypes.Stamp:
                        return CanvasAccessUtil.ActivatedStamp;

                    case MajorShapeTypes.LineEmbossing:
                        return CanvasAccessUtil.ActivatedLineEmbossing;

                    case MajorShapeTypes.RegionEmbossing:
                        return CanvasAccessUtil.ActivatedRegionEmbossing;

                    case MajorShapeTypes.Foiling:
                        return CanvasAccessUtil.ActivatedFoiling;

                    case MajorShapeTypes.RollFeeder:
                        return CanvasAccessUtil.ActivatedRollFeeder;  

                    case MajorShapeTypes.Perforating:
                        return CanvasAccessUtil.ActivatedPerforating;

                    case MajorShapeTypes.VinylBlade:
                        return CanvasAccessUtil.ActivatedVinylBlade;

                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// The order of the Add calls fixes the collection order: Shape, Border and Logo come first
        /// and unconditionally, then each optional type only when the support service reports it.
        /// Both embossing categories depend on the same IsEmbossSupported check, so they appear or
        /// disappear together. Any exception from loading, parsing or updating is caught, and the
        /// result is then null rather than a partial list, so callers must handle null.
        /// </summary>
        public static ObservableCollection<ObjectCategory> GetObjectCategoryCollection()
        {
            var support = CDI.Resolve<ISupportFunctionService>();
            var objectCategoryCollection = new ObservableCollection<ObjectCategory>();

            try
            {
                objectCategoryCollection.Add(DeserializeObject(ContentsLoader.GetShapesJsonString()));
                objectCategoryCollection.Add(DeserializeObject(ContentsLoader.GetBordersJsonString()));
                objectCategoryCollection.Add(DeserializeObject(ContentsLoader.GetLogosJsonString()));

                if (support.IsRhinestoneSupported())
                    objectCategoryCollection.Add(DeserializeObject(ContentsLoader.GetRhinestoneJsonString()));

                if (support.IsStampSupported())
                    objectCategoryCollection.Add(DeserializeObject(ContentsLoader.GetStampJsonString()));

                if(support.IsEmbossSupported())
                    objectCategoryCollection.Add(DeserializeObject(ContentsLoader.GetLineEmbossingJsonString()));

                if (support.IsEmbossSupported())
                    objectCategoryCollection.Add(DeserializeObject(ContentsLoader.GetRegionEmbossingJsonString()));

                if (support.IsFoilSupported())
                    objectCategoryCollection.Add(DeserializeObject(ContentsLoader.GetFoilingJsonString()));

                if (support.IsRollFeederSupported())
                    objectCategoryCollection.Add(DeserializeObject(ContentsLoader.GetRollFeederJsonString()));

                if (support.IsPerforatingSupported())
                    objectCategoryCollection.Add(DeserializeObject(ContentsLoader.GetPerforatingJsonString()));

                if (support.IsVinylBladeSupported())
                    objectCategoryCollection.Add(DeserializeObject(ContentsLoader.GetVinylBladeJsonString()));

                return objectCategoryCollection;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Deserializes one category and completes it in place. A JSON "null" deserializes to null
        /// and throws on the first member access in the update, which GetObjectCategoryCollection
        /// turns into a null collection.
        /// </summary>
        private static ObjectCategory DeserializeObject(string content)
        {
            var category = JsonConvert.DeserializeObject<ObjectCategory>(content);
            UpdateObjectCategoryInformation(category);
            return category;
        }

        /// <summary>
        /// Resolves the image path service on each call and sets Icon and Name from the category
        /// Type. For a type missing from the switch, both keep whatever the JSON supplied.
        /// </summary>
        private static ObjectCategory UpdateObjectCategoryInformation(ObjectCategory category)
        {
            var imagePath = CDI.Resolve<IImagePathService>();

            switch (category.Type)
            {
                case MajorShapeTypes.Shape:
                    category.Icon = imagePath.GetImagePath(ImageResourceTypes.MajorShape_Shape);
                    category.Name = Resources.LABEL_SHAPE;
                    // Only Shape sub-categories are renamed, by fixed Id: 1 to 9 get specific
                    // labels, and any other Id, for example 0 or 10, gets LABEL_SHAPE_OTHERS. A
                    // null SubCategories list throws here.
                    foreach (ObjectSubCategory objectSubCategory in category.SubCategories)
                        switch (objectSubCategory.Id)
                        {
                            case 1:
                                objectSubCategory.Name = Resources.LABEL_SHAPE_SQUARE;
                                break;
                            case 2:
                                objectSubCategory.Name = Resources.LABEL_SHAPE_RECTANGLE;
                                break;
                            case 3:
                                objectSubCategory.Name = Resources.LABEL_SHAPE_POLYGON;
                                break;
                            case 4:
                                objectSubCategory.Name = Resources.LABEL_SHAPE_TRIANGLE;
                                break;
                            case 5:
                                objectSubCategory.Name = Resources.LABEL_SHAPE_CIRCLE;
                                break;
                            case 6:
                                objectSubCategory.Name = Resources.LABEL_SHAPE_ELLIPSE;
                                break;
                            case 7:
                                objectSubCategory.Name = Resources.LABEL_SHAPE_HEART;
                                break;
                            case 8:
                                objectSubCategory.Name = Resources.LABEL_SHAPE_STAR;
                                break;
                            case 9:
                                objectSubCategory.Name = Resources.LABEL_SHAPE_ARROW;
                                break;
                            default:
                                objectSubCategory.Name = Resources.LABEL_SHAPE_OTHERS;
                                break;
                        }
                    break;

                case MajorShapeTypes.Border:
                    category.Icon = imagePath.GetImagePath(ImageResourceTypes.MajorShape_Border);
                    category.Name = Resources.LABEL_BORDER;
                    break;

                case MajorShapeTypes.Logo:
                    category.Icon = imagePath.GetImagePath(ImageResourceTypes.MajorShape_Logo);
                    category.Name = Resources.LABEL_LOGO;
                    break;

                case MajorShapeTypes.Rhinestone:
                    category.Icon = imagePath.GetImagePath(ImageResourceTypes.MajorShape_Rhinestone);
                    category.Name = Resources.LABEL_RHINESTONE;
                    break;

                case MajorShapeTypes.Stamp:
                    category.Icon = imagePath.GetImagePath(ImageResourceTypes.MajorShape_Stamp);
                    category.Name = Resources.LABEL_STAMP;
                    break;

                case MajorShapeTypes.LineEmbossing:
                    category.Icon = imagePath.GetImagePath(ImageResourceTypes.MajorShape_LineEmbossing);
                    category.Name = Resources.LABEL_LINE_EMBOSSING;
                    break;

                case MajorShapeTypes.RegionEmbossing:
                    category.Icon = imagePath.GetImagePath(ImageResourceTypes.MajorShape_RegionEmbossing);
                    category.Name = Resources.LABEL_REGION_EMBOSSING;
                    break;

                case MajorShapeTypes.Foiling:
                    category.Icon = imagePath.GetImagePath(ImageResourceTypes.MajorShape_Foiling);
                    category.Name = Resources.LABEL_FOILING;
                    break;

                case MajorShapeTypes.RollFeeder:
                    category.Icon = imagePath.GetImagePath(ImageResourceTypes.MajorShape_RollFeeder);
                    category.Name = Resources.LABEL_ROLLFEEDER_CONTENTS;
                    break;

                case MajorShapeTypes.Perforating:
                    category.Icon = imagePath.GetImagePath(ImageResourceTypes.MajorShape_Perforating);
                    category.Name = Resources.LABEL_PIERCE_CONTENTS;
                    break;

                case MajorShapeTypes.VinylBlade:
                    category.Icon = imagePath.GetImagePath(ImageResourceTypes.MajorShape_VinylBlade);
                    category.Name = Resources.LABEL_VINYL_BLADE_CONTENTS;
                    break;
            }

            category.IsItemEnabled = true;

            //SVGデータの生成と、ObjectCategoryIdの設定
            foreach (var objectData in category.SubCategories.SelectMany(sub => sub.ObjectDatas))
            {
                // Each item records its parent category's Id. SvgData present in the JSON is kept,
                // and only a null or empty value is generated. A null SubCategories or ObjectDatas
                // list makes SelectMany throw.
                objectData.ObjectCategoryId = category.Id;
                if(string.IsNullOrEmpty(objectData.SvgData))
                    objectData.SvgData = objectData.CreateSVGTag(category.Type);
            }

            return category;
        }
    }

    /// <summary>
    /// Groups items under a category. Its Name stays as deserialized except inside a Shape
    /// category, where the Id decides it.
    /// </summary>
    public class ObjectSubCategory
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<ObjectData> ObjectDatas { get; set; }
    }

    /// <summary>
    /// One selectable item of a sub-category. ObjectCategoryId is not expected from the JSON but is
    /// copied in from the parent category during the update.
    /// </summary>
    public class ObjectData : DraggableImageTextDisplayObject
    {
        /// <summary>
        /// Stroke width used when SVG is generated inline; CreateSVGTag ignores the item's own
        /// StrokeWidth, Fill and Stroke.
        /// </summary>
        private const int DefaultStrokeWidth = 1;

        public int Id { get; set; }
        public string Name { get; set; }
        public string Fill { get; set; }
        public string Stroke { get; set; }
        public double StrokeWidth { get; set; }
        public string StrokeLineJoin { get; set; }
        public string Data { get; set; }

        public string SvgData { get; set; }
        public string SvgFileName { get; set; }

        public int ThumbnailWidth { get; set; }
        public int ThumbnailHeight { get; set; }
        public string ThumbnailData { get; set; }
        public string ThumbnailFilePath { get; set; }

        public int ObjectCategoryId {  get; set; }

        public string CreateSVGTag(MajorShapeTypes type)
        {
            // With no SvgFileName the item's path Data is wrapped in a minimal svg element instead
            // of being loaded from a file.
            if (string.IsNullOrEmpty(SvgFileName))
            {
                //CADデータに保存されていたオブジェクトでSVGデータを持たない場合
                var format = "<svg><path d=\"{0}\" fill=\"{1}\" stroke=\"{2}\" stroke-width=\"{3}\" /></svg>";
                // The placeholders take the path data, the default fill color, the default line
                // color and stroke width 1, in that order. A null Data gives an empty d attribute,
                // since string.Format writes null as empty.
                return string.Format(format,
                    Data,
                    Colors.DefaultShapeFillColor,
                    Colors.DefaultShapeLineColor,
                    DefaultStrokeWidth);
            }

            // The content folder name is the enum name lowercased, so MajorShapeTypes.RollFeeder
            // looks under "rollfeeder" for SvgFileName.
            return ContentsLoader.GetContentSvgData(type.ToString().ToLower(), SvgFileName);
        }
    }
}
