/*
 * Turns a DXF SOLID entity into a closed outline. ReadProperty is fed one group code at a time and
 * stores each coordinate in the Points array. GetSolidData, called once reading is done, fills in
 * the triangle case and the closing point and returns the five points as a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DXFImport
{
    public class DXFSolidData
    {
        public List<SFPoint> Points;
        
    }

    public class DXFSolid : DXFVisibleEntity
    {
        /// <summary>
        /// Index 3 holds the third DXF corner (codes 12/22) and index 2 holds the fourth (13/23),
        /// so the array walks the outline as corners 1, 2, 4, 3 and back to 1.
        /// </summary>
        public SFPoint[] Points = new SFPoint[5]; //2D座標なのでZは無し // 5点目は重複点として登録する

        private bool existFourthCorner = false;
        public DXFSolidData GetSolidData()
        {
            // With no fourth corner, index 2 would keep whatever it held; copying index 3 into it
            // makes a triangle with one repeated vertex.
            if(!existFourthCorner)
            {
                // dxfデータとしての3角形を正しく処理するため、P2にP3の値を代入
                Points[2] = Points[3];
            }

            // 図形を閉じるため、P4にP0の値を入れる
            Points[4] = Points[0];

            return new DXFSolidData()
            {
                Points = Points.ToList(),
            };

        }
        public override void ReadProperty()
        {
            switch(Converter.nGroupCode)
            {
                case 10:
                    Points[0].X = Converter.FloatValue();
                    break;
                case 11:
                    Points[1].X = Converter.FloatValue();
                    break;
                case 12:
                    Points[3].X = Converter.FloatValue();
                    break;
                case 13:
                    existFourthCorner = true;
                    Points[2].X = Converter.FloatValue();
                    break;

                case 20:
                    Points[0].Y = Converter.FloatValue();
                    break;
                case 21:
                    Points[1].Y = Converter.FloatValue();
                    break;
                case 22:
                    Points[3].Y = Converter.FloatValue();
                    break;
                case 23:
                    existFourthCorner = true;
                    Points[2].Y = Converter.FloatValue();
                    break;

                default:
                    base.ReadProperty();
                    break;
            }
        }
    }
}
