/*
 * Holds the settings for reading DXF files as one shared mutable object: a unit, plus Numer and
 * Denom. On first access the unit is copied from UnitManager's base unit, and Numer and Denom both
 * start at 1. The properties keep whatever values are assigned to them.
 */
using ScanCanvas.Geometry;
using RenveLor.Core.Utils;
using ScanCanvas.Figure;
using RenveLor.Core.Services;

namespace RenveLor.Core.Models
{
    /// <summary>
    /// DXF読み込み時の設定
    /// </summary>
    internal class DxfSettingManager
    {
        private static DxfSettingManager instance;
        
        public static DxfSettingManager Instance
        {
            get { return instance ?? (instance = new DxfSettingManager()); }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private DxfSettingManager()
        {
            // BaseUnit is read only once, here, so if it later changes, Unit keeps the earlier
            // value until Unit is assigned again.
            this.Unit = UnitManager.Instance.BaseUnit;
            this.Numer = 1;
            this.Denom = 1;
        }

        /// <summary>
        /// 単位
        /// </summary>
        public UnitConverter.Unit Unit { get; set; }

        /// <summary>
        /// 分子
        /// </summary>
        public double Numer { get; set; }

        /// <summary>
        /// 分母
        /// </summary>
        public double Denom { get; set; }
    }
}
