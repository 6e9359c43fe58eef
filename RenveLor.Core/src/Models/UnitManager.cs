/*
 * Converts lengths between the canvas's SC unit and the user's display unit, converts point sizes
 * to and from SC, and supplies the step sizes, input limits, decimal count, equality tolerance and
 * unit labels that depend on that unit. The current unit lives in BaseUnit, and every conversion
 * and limit reads it on each call rather than caching a result, so they all follow the unit that
 * is set at that moment. The nullable overloads pass null straight back and hand real values to
 * the double overloads, which do the rounding. The limit properties all use the same two-way
 * branch on Inch, so each pair of numbers can be read side by side.
 */
using RenveLor.Resources.Strings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenveLor.Core.Models
{
    using Resources = RenveLor.Resources.Strings.Resources;
    /// <summary>
    /// Singleton that converts between SC units and the display unit and gives the input step sizes
    /// and limits for each unit. Any unit other than Inch gets the mm values.
    /// </summary>
    public sealed class UnitManager
    {
        #region 定数

        /// <summary>
        /// Holds the single instance. It is null until Instance is first read, and this class never
        /// clears it afterwards.
        /// </summary>
        private static UnitManager instance;

        /// <summary>
        /// Points per inch; together with mmPerInch this turns points into mm.
        /// </summary>
        public const double pointUnit = 72d;
        /// <summary>
        /// An exact factor, so an inch limit times 25.4 gives the matching mm limit, for example 75
        /// × 25.4 = 1905.
        /// </summary>
        public const double mmPerInch = 25.4;
        /// <summary>
        /// Each inch bound times 25.4 gives the mm bound on the next line: -24 × 25.4 = -609.6 and
        /// 75 × 25.4 = 1905. The inch and mm ranges therefore cover the same distance.
        /// </summary>
        private const double positionMinInch = -24d;
        private const double positionMinMm = -609.6;
        private const double positionMaxInch = 75d;
        private const double positionMaxMm = 1905d;

        /// <summary>
        /// Each read after the first returns the cached object. Because the constructor is private,
        /// this getter is the only way to get a UnitManager.
        /// </summary>
        public static UnitManager Instance
        {
            get
            {
                return instance ?? (instance = new UnitManager());
            }
        }

        /// <summary>
        /// Private, so the only instance is the one that Instance creates. UnitCollection is also
        /// assigned only here.
        /// </summary>
        private UnitManager()
        {
            // The unit is read from the application setting only when the instance is first
            // created; later changes must set BaseUnit directly.
            BaseUnit = ApplicationSettingManager.Instance.Setting.Unit;
            // The two units offered for selection, always in the order Inch then MM. SC is not in
            // the list.
            UnitCollection = new List<ScanCanvas.Geometry.UnitConverter.Unit>
            {
                ScanCanvas.Geometry.UnitConverter.Unit.Inch,
                ScanCanvas.Geometry.UnitConverter.Unit.MM
            };
        }

        /// <summary>
        /// Assigning this changes every conversion, step, limit, Decimal, Epsilon and DisplayString
        /// at once, because each reads it on every call. The limit and label members treat any
        /// value other than Inch as mm, but the conversion methods pass the value itself to
        /// UnitConverter.
        /// </summary>
        public ScanCanvas.Geometry.UnitConverter.Unit BaseUnit { get; set; }

        /// <summary>
        /// SCをUnitに変換する
        /// </summary>
        /// <param name="value">SC単位での値</param>
        /// <returns>Unitに変換した値</returns>
        public double? ConvertUnitFromSC(double? value)
        {
            // A missing value is returned as null rather than converted, so an unset input stays
            // unset.
            if (!value.HasValue)
            {
                return null;
            }
            else
            {
                // value.Value is a double, so this call goes to the non-nullable overload below,
                // which does the conversion and the rounding, and not back into this method.
                return ConvertUnitFromSC(value.Value);
            }
        }

        /// <summary>
        /// UnitからSCに変換する
        /// </summary>
        /// <param name="value">Unitでの値</param>
        /// <returns>SC単位に変換した値</returns>
        public double? ConvertUnitToSC(double? value)
        {
            // Same null rule as ConvertUnitFromSC(double?).
            if (!value.HasValue)
            {
                return null;
            }
            else
            {
                // Resolves to ConvertUnitToSC(double), which does the conversion and the rounding
                // to 2 decimals.
                return ConvertUnitToSC(value.Value);
            }
        }

        /// <summary>
        /// SCをUnitに変換する
        /// </summary>
        /// <param name="value">SC単位での値</param>
        /// <returns>Unitに変換した値</returns>
        public double ConvertUnitFromSC(double value)
        {
            // Rounded to 5 decimals for display, while the reverse conversion is rounded to 2 SC
            // decimals, so a value is not always exactly preserved by a round trip.
            return Math.Round(ScanCanvas.Geometry.UnitConverter.FromSC(value, BaseUnit), 5);
        }

        /// <summary>
        /// UnitからSCに変換する
        /// </summary>
        /// <param name="value">Unitでの値</param>
        /// <returns>SC単位に変換した値</returns>
        public double ConvertUnitToSC(double value)
        {
            // Math.Round with only a digit count uses banker's rounding, so an exact midpoint goes
            // to the even last digit. The point conversions below round midpoints away from zero
            // instead.
            return Math.Round(ScanCanvas.Geometry.UnitConverter.ToSC(value, BaseUnit), 2);
        }

        /// <summary>
        /// SCを表示単位の数値に変換し表示単位を付けた情報を返す
        /// </summary>
        public string GetLengthWithUnitFromSC(double sc)
        {
            // The value comes back already rounded to 5 decimals, and the format below then
            // shortens it to Decimal digits. The unit label from DisplayString follows after one
            // space.
            var length = ConvertUnitFromSC(sc);
            // Decimal gives the format precision: 2 for inch, e.g. "1.50", and 1 for mm, e.g.
            // "38.1".
            return string.Format("{0:f" + Decimal + "} {1}", length, DisplayString);
        }

        /// <summary>
        /// ポイント変換
        /// </summary>
        /// <value>The convert point to sc.</value>
        public double? ConvertPointToSC(double? point)
        {
            // Null is passed through unchanged, as in the other nullable conversions.
            if (!point.HasValue)
            {
                return null;
            }
            else
            {
                // Points to mm, then SC, rounded to a whole number with .5 away from zero. For
                // example, 72 pt is 25.4 mm.
                return Math.Round(ScanCanvas.Geometry.UnitConverter.MMToSC((double)point * mmPerInch / pointUnit), MidpointRounding.AwayFromZero);
            }
        }

        /// <summary>
        /// ポイント変換
        /// </summary>
        /// <value>The convert point from sc.</value>
        public double? ConvertPointFromSC(double? sc)
        {
            // Null is passed through unchanged. Because the result is rounded to a whole number, a
            // fractional point size such as 10.5 never comes out of this method.
            if (!sc.HasValue)
            {
                return null;
            }
            else
            {
                // Reverse of the point conversion, also rounded to whole points.
                return Math.Round(ScanCanvas.Geometry.UnitConverter.SCToMM((double)sc) * pointUnit / mmPerInch, MidpointRounding.AwayFromZero);
            }
        }

        /// <summary>
        /// 矢印でのStep値
        /// </summary>
        /// <remarks>
        /// 矢印ボタンでObjectを移動する単位
        ///</remarks>
        public double Step
        {
            get
            {
                double step;
                // The inch step is not the mm step converted: 0.25 inch is 6.35 mm, while the mm
                // branch moves 1 mm per press.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    step = 0.25;
                }
                else
                {
                    step = 1;
                }
                return step;
            }
        }

        /// <summary>
        /// offset Spacingの矢印でのStep値
        /// </summary>
        public double OffsetSpacingSetp
        {
            get
            {
                double step;
                // 0.04 inch is 1.016 mm, so one press in inches moves about ten times as far as
                // one press of 0.1 mm.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    step = 0.04;
                }
                else
                {
                    step = 0.1;
                }
                return step;
            }
        }

        /// <summary>
        /// weeding boxのSpacingの矢印でのStep値
        /// </summary>
        public double WeedingBoxSpacingStep
        {
            get
            {
                double step;
                // Same values as OffsetSpacingSetp and WeedingBoxLengthStep. Each is a separate
                // literal, so changing one leaves the others as they are.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    step = 0.04;
                }
                else
                {
                    step = 0.1;
                }
                return step;
            }
        }

        /// <summary>
        /// weeding boxのLengthの矢印でのStep値
        /// </summary>
        public double WeedingBoxLengthStep
        {
            get
            {
                double step;
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    step = 0.04;
                }
                else
                {
                    step = 0.1;
                }
                return step;
            }
        }

        /// <summary>
        /// Spacing 決められた数の矢印でのStep値
        /// </summary>
        public double RhinestoneSpacingStep
        {
            get
            {
                double step;
                // Finer than the other inch steps. 0.01 inch is 0.254 mm, while the mm branch
                // steps by 0.1 mm.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    step = 0.01;
                }
                else
                {
                    step = 0.1;
                }
                return step;
            }
        }

        /// <summary>
        /// サイズ指定の最小値
        /// </summary>
        public double SizeMinValue
        {
            get
            {
                double minValue;
                // 0.04 inch is 1.016 mm, so both units allow close to the same smallest size.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    minValue = 0.04;
                }
                else
                {
                    minValue = 1;
                }
                return minValue;
            }
        }

        /// <summary>
        /// サイズ指定の最大値
        /// </summary>
        public double SizeMaxValue
        {
            get
            {
                double maxValue;
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    // 599.81 inch, unlike the 2000 mm used for millimetres.
                    maxValue = 599.81;
                }
                else
                {
                    maxValue = 2000;
                }
                return maxValue;
            }
        }

        /// <summary>
        /// X座標指定の最小値
        /// </summary>
        public double PositionXMinValue
        {
            get
            {
                double minValue;
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    // Matches positionMinInch; the constants are not used here, so change both
                    // together.
                    minValue = -24;
                }
                else
                {
                    // -609.6 mm is exactly -24 inches, the same distance as the inch branch.
                    minValue = -609.6;
                }
                return minValue;
            }
        }

        /// <summary>
        /// X座標指定の最大値
        /// </summary>
        public double PositionXMaxValue
        {
            get
            {
                double maxValue;
                // 75 inches is exactly 1905 mm. The PositionY properties repeat these X values as
                // separate literals.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    maxValue = 75;
                }
                else
                {
                    maxValue = 1905;
                }
                return maxValue;
            }
        }

        /// <summary>
        /// Y座標指定の最小値
        /// </summary>
        public double PositionYMinValue
        {
            get
            {
                double minValue;
                // Same range as PositionXMinValue, so X and Y share one lower bound in each unit.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    minValue = -24;
                }
                else
                {
                    minValue = -609.6;
                }
                return minValue;
            }
        }

        /// <summary>
        /// Y座標指定の最大値
        /// </summary>
        public double PositionYMaxValue
        {
            get
            {
                double maxValue;
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    maxValue = 75;
                }
                else
                {
                    maxValue = 1905;
                }
                return maxValue;
            }
        }

        /// <summary>
        /// 配置の距離指定の最大値
        /// </summary>
        public double DistributeDistanceMaxValue
        {
            get
            {
                double maxValue;
                // With DistributeDistanceMinValue the range is symmetric about zero: -10 to 10
                // inches or -254 to 254 mm, which is 10 × 25.4. A negative distance is therefore
                // accepted.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    maxValue = 10;
                }
                else
                {
                    maxValue = 254;
                }
                return maxValue;
            }
        }

        /// <summary>
        /// 配置の距離指定の最小値
        /// </summary>
        public double DistributeDistanceMinValue
        {
            get
            {
                double minValue;
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    minValue = -10;
                }
                else
                {
                    minValue = -254;
                }
                return minValue;
            }
        }

        /// <summary>
        /// フリーエリアの最小サイズ指定の値
        /// </summary>
        public double FreeAreaSizeMinValue
        {
            get
            {
                double minValue;
                // 3.94 is 100 / 25.4 ≈ 3.937 rounded to two decimals, so both units give about the
                // same minimum.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    minValue = 3.94;
                }
                else
                {
                    minValue = 100;
                }
                return minValue;
            }
        }

        /// <summary>
        /// フリーエリアの横サイズ指定の最大サイズ
        /// </summary>
        public double FreeAreaWidthMaxValue
        {
            get
            {
                double maxValue;
                // 12 × 25.4 = 304.8 exactly. It is also the value TilingAreaSizeMinValue uses.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    maxValue = 12;
                }
                else
                {
                    maxValue = 304.8;
                }
                return maxValue;
            }
        }

        /// <summary>
        /// フリーエリアの高さサイズ指定の最大サイズ
        /// </summary>
        public double FreeAreaHeightMaxValue
        {
            get
            {
                double maxValue;
                // 24 × 25.4 = 609.6 exactly, twice the free area's width limit.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    maxValue = 24;
                }
                else
                {
                    maxValue = 609.6;
                }
                return maxValue;
            }
        }

        /// <summary>
        /// タイリングの領域サイズ指定の最小サイズ
        /// </summary>
        public double TilingAreaSizeMinValue
        {
            get
            {
                double minValue;
                // 12 inches = 304.8 mm. This is the same value as FreeAreaWidthMaxValue.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    minValue = 12;
                }
                else
                {
                    minValue = 304.8;
                }
                return minValue;
            }
        }

        /// <summary>
        /// タイリングの横領域サイズ指定の最大サイズ
        /// </summary>
        public double TilingAreaWidthMaxValue
        {
            get
            {
                double maxValue;
                // 59 × 25.4 = 1498.6, so both units give the same width limit.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    maxValue = 59;
                }
                else
                {
                    maxValue = 1498.6;
                }
                return maxValue;
            }
        }

        /// <summary>
        /// タイリングの高さ領域サイズ指定の最大サイズ
        /// </summary>
        public double TilingAreaHeightMaxValue
        {
            get
            {
                double maxValue;
                // 70 × 25.4 = 1778, so both units give the same height limit.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    maxValue = 70;
                }
                else
                {
                    maxValue = 1778;
                }
                return maxValue;
            }
        }

        /// <summary>
        /// ロール機の最小サイズ指定の値
        /// </summary>
        public double RollFeederSizeMinValue
        {
            get
            {
                double minValue;
                // 6 × 25.4 = 152.4 exactly. The roll feeder range therefore runs from 6 to 72
                // inches, or 152.4 to 1828.8 mm.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    minValue = 6;
                }
                else
                {
                    minValue = 152.4;
                }
                return minValue;
            }
        }

        /// <summary>
        /// ロール機の最大サイズ指定の値
        /// </summary>
        public double RollFeederSizeMaxValue
        {
            get
            {
                double maxValue;
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    // Holds pointUnit, which is 72 inches and equals 1828.8 mm.
                    maxValue = pointUnit;
                }
                else
                {
                    maxValue = 1828.8;
                }
                return maxValue;
            }
        }

        /// <summary>
        /// グリッドチリングの最小サイズ
        /// </summary>
        public double GridSizeMinValue
        {
            get
            {
                double minValue;
                // Not a converted pair: 0.25 inch is 6.35 mm, against 1 mm in the mm branch.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    minValue = 0.25;
                }
                else
                {
                    minValue = 1;
                }
                return minValue;
            }
        }

        /// <summary>
        /// グリッドチリングの最大サイズ
        /// </summary>
        public double GridSizeMaxValue
        {
            get
            {
                double maxValue;
                // 2 × 25.4 = 50.8 exactly.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    maxValue = 2;
                }
                else
                {
                    maxValue = 50.8;
                }
                return maxValue;
            }
        }

        /// <summary>
        /// offset objectの最小値
        /// </summary>
        public double OffsetSpacingMinValue
        {
            get
            {
                double minValue;
                // 0.04 is 1 / 25.4 ≈ 0.0394 rounded to two decimals, the nearest inch value to 1
                // mm.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    minValue = 0.04;
                }
                else
                {
                    minValue = 1;
                }
                return minValue;
            }
        }

        /// <summary>
        /// offset objectの最大値
        /// </summary>
        public double OffsetSpacingMaxValue
        {
            get
            {
                double maxValue;
                // 1.2 inches is 30.48 mm, close to the 30 mm used in the mm branch.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    maxValue = 1.2;
                }
                else
                {
                    maxValue = 30;
                }
                return maxValue;
            }
        }

        /// <summary>
        /// weeding boxのSpacingの最小値
        /// </summary>
        public double WeedingBoxSpacingMinValue
        {
            get
            {
                double minValue;
                // Both branches return 0, so this minimum is the same in every unit.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    minValue = 0;
                }
                else
                {
                    minValue = 0;
                }
                return minValue;
            }
        }

        /// <summary>
        /// weeding boxのSpacingの最大値
        /// </summary>
        public double WeedingBoxSpacingMaxValue
        {
            get
            {
                double maxValue;
                // 4 inches is 101.6 mm, close to the 100 mm used in the mm branch.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    maxValue = 4;
                }
                else
                {
                    maxValue = 100;
                }
                return maxValue;
            }
        }

        /// <summary>
        /// weeding boxのLengthの最小値
        /// </summary>
        public double WeedingBoxLengthMinValue
        {
            get
            {
                double minValue;
                // 0.08 inch is 2.032 mm, close to the 2 mm used in the mm branch.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    minValue = 0.08;
                }
                else
                {
                    minValue = 2;
                }
                return minValue;
            }
        }

        /// <summary>
        /// weeding boxのLengthの最大値
        /// </summary>
        public double WeedingBoxLengthMaxValue
        {
            get
            {
                double maxValue;
                // The same pair of values as SizeMaxValue, written as separate literals.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    maxValue = 599.81;
                }
                else
                {
                    maxValue = 2000;
                }
                return maxValue;
            }
        }

        /// <summary>
        /// weeding box objectの最小値
        /// </summary>
        public double WeedingBoxObjectSpacingMinValue
        {
            get
            {
                double minValue;
                // Same values as OffsetSpacingMinValue: 0.04 inch, which is about 1 mm, or 1 mm.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    minValue = 0.04;
                }
                else
                {
                    minValue = 1;
                }
                return minValue;
            }
        }

        /// <summary>
        /// weeding box objectの最大値
        /// </summary>
        public double WeedingBoxObjectSpacingMaxValue
        {
            get
            {
                double maxValue;
                // 0.8 inch is 20.32 mm, close to 20 mm. TilingOverlapMaxValue and
                // TilingWeedingSpacingMaxValue use the same pair.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    maxValue = 0.8;
                }
                else
                {
                    maxValue = 20;
                }
                return maxValue;
            }
        }

        /// <summary>
        /// タイリングの重ね幅最小値
        /// </summary>
        public double TilingOverlapMinValue
        {
            get
            {
                // Zero in every unit, so no branch on BaseUnit is needed.
                return 0;
            }
        }

        /// <summary>
        /// タイリングの重ね幅最大値
        /// </summary>
        public double TilingOverlapMaxValue
        {
            get
            {
                double maxValue;
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    maxValue = 0.8;
                }
                else
                {
                    maxValue = 20;
                }
                return maxValue;
            }
        }

        /// <summary>
        /// タイリングの枠の最小の幅
        /// </summary>
        public double TilingWeedingSpacingMinValue
        {
            get
            {
                // Zero in every unit, like TilingOverlapMinValue.
                return 0;
            }
        }

        /// <summary>
        /// タイリングの枠の最大の幅
        /// </summary>
        public double TilingWeedingSpacingMaxValue
        {
            get
            {
                double maxValue;
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    maxValue = 0.8;
                }
                else
                {
                    maxValue = 20;
                }
                return maxValue;
            }
        }

        /// <summary>
        /// Spacing 決められた数の最小値
        /// </summary>
        public double RhinestoneSpacingMinValue
        {
            get
            {
                double minValue;
                // Not a converted pair: 0.02 inch is 0.508 mm, while the mm minimum is 0.3 mm.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    minValue = 0.02;
                }
                else
                {
                    minValue = 0.3;
                }
                return minValue;
            }
        }

        /// <summary>
        /// Spacing 決められた数の初期値
        /// </summary>
        public double RhinestoneSpacingDefaultValue
        {
            get
            {
                double defaultValue;
                // Lies inside the range in both units: 0.02 to 0.4 inch, and 0.3 to 9.9 mm.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    defaultValue = 0.04;
                }
                else
                {
                    defaultValue = 1;
                }
                return defaultValue;
            }
        }

        /// <summary>
        /// Spacing 決められた数の最大値
        /// </summary>
        public double RhinestoneSpacingMaxValue
        {
            get
            {
                double maxValue;
                // 0.4 inch is 10.16 mm, a little above the 9.9 mm used in the mm branch.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    maxValue = 0.4;
                }
                else
                {
                    maxValue = 9.9;
                }
                return maxValue;
            }
        }

        /// <summary>
        /// 刺繍の路床の最小値
        /// </summary>
        public double PierceSpacingMinValue
        {
            get
            {
                double minValue;
                // 0.02 inch is 0.508 mm, against 0.4 mm in the mm branch.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    minValue = 0.02;
                }
                else
                {
                    minValue = 0.4;
                }
                return minValue;
            }
        }

        /// <summary>
        /// 刺繍の路床の最大値
        /// </summary>
        public double PierceSpacingMaxValue
        {
            get
            {
                double maxValue;
                // 0.4 inch is 10.16 mm, close to the 10 mm used in the mm branch.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    maxValue = 0.4;
                }
                else
                {
                    maxValue = 10;
                }
                return maxValue;
            }
        }

        /// <summary>
        /// 小数点の桁数
        /// </summary>
        public double Decimal
        {
            // Digits after the decimal point, used in the format string of
            // GetLengthWithUnitFromSC.
            get
            {
                double value;
                // Returned as a double but joined into a format string, where 2 becomes "2" and
                // gives "{0:f2} {1}". It has to stay a whole number to form a valid fixed-point
                // specifier.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    value = 2;
                }
                else
                {
                    value = 1;
                }
                return value;
            }
        }

        /// <summary>
        /// 表示単位での同じと判断する値
        /// </summary>
        public double Epsilon
        {
            // The smallest difference in the display unit that counts as a change.
            get
            {
                double value;
                // Equals one step of the last digit shown by Decimal: 10^-2 = 0.01 inch and 10^-1
                // = 0.1 mm.
                if (BaseUnit == ScanCanvas.Geometry.UnitConverter.Unit.Inch)
                {
                    value = 0.01;
                }
                else
                {
                    value = 0.1;
                }
                return value;
            }
        }

        /// <summary>
        /// 単位のリスト
        /// </summary>
        /// <value>単位のリスト</value>
        public List<ScanCanvas.Geometry.UnitConverter.Unit> UnitCollection
        {
            // Read-only from outside. The private setter is used only by the constructor.
            get;
            private set;
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 単位表記(SC除く)
        /// </summary>
        /// <returns>単位表記の文字列</returns>
        public string GetDisplayString(ScanCanvas.Geometry.UnitConverter.Unit unit)
        {
            // Any unit other than Inch, SC included, gets the mm label.
            return unit == ScanCanvas.Geometry.UnitConverter.Unit.Inch ? Resources.LABEL_UNIT_INCH : Resources.LABEL_UNIT_MM;
        }

        /// <summary>
        /// 単位表記(SC除く)
        /// </summary>
        /// <returns>単位表記の文字列</returns>
        public string GetDisplayLongString(ScanCanvas.Geometry.UnitConverter.Unit unit)
        {
            // Same rule as GetDisplayString, Inch or else mm, but it returns the longer label
            // strings.
            return unit == ScanCanvas.Geometry.UnitConverter.Unit.Inch ? Resources.DISPLAY_MENU_CHANGE_UNIT_INCH : Resources.DISPLAY_MENU_CHANGE_UNIT_MM;
        }

        /// <summary>
        /// 単位表記(SC除く)
        /// </summary>
        /// <returns>単位表記の文字列</returns>
        public string DisplayString
        {
            get
            {
                // Reads BaseUnit on each access, so the label always matches the unit the
                // conversions are using at that moment.
                return GetDisplayString(BaseUnit);
            }
        }

        #endregion
    }
}
