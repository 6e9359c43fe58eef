// Stand-in for the maker's DXF reader (not in the repository; no DXF package is served), written
// from its callers ScanCanvas Figure/Dxf/DXFConverter.cs and DXFImport/DXFSolid.cs: reads an ASCII DXF
// file as group code / value pairs into sections of entities.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ScanCanvas;

namespace DXFImport
{
    /// <summary>
    /// How a section's entities are walked. The converter asks for In4Step: every entity of the
    /// section once, in file order.
    /// </summary>
    public enum CADIterate
    {
        In4Step
    }

    /// <summary>
    /// A 2D point as the file holds it.
    /// </summary>
    public struct SFPoint
    {
        public float X;
        public float Y;

        public FPoint ToFPoint()
        {
            return new FPoint(X, Y);
        }
    }

    /// <summary>
    /// A drawing being read: the stream, the pair last read, and the sections found.
    /// </summary>
    public class CADImage
    {
        /// <summary>
        /// The whole file; its ReadState reads every section.
        /// </summary>
        public DXFSection FMain;

        public StreamReader FStream;

        /// <summary>
        /// The ENTITIES section, or null.
        /// </summary>
        public DXFSection FEntities;

        /// <summary>
        /// The OBJECTS section, or null.
        /// </summary>
        public DXFSection FObjects;

        /// <summary>
        /// The TABLES section (layers and their line types), or null.
        /// </summary>
        internal DXFSection FTables;

        /// <summary>
        /// Group code of the pair last read.
        /// </summary>
        public int nGroupCode;

        /// <summary>
        /// Value of the pair last read, trimmed.
        /// </summary>
        internal string StringValue;

        /// <summary>
        /// Reads the next pair; false at the end of the stream.
        /// </summary>
        internal bool Next()
        {
            var code = FStream.ReadLine();
            var value = FStream.ReadLine();
            if (code == null || value == null)
            {
                return false;
            }
            nGroupCode = int.Parse(code.Trim(), CultureInfo.InvariantCulture);
            StringValue = value.Trim();
            return true;
        }

        public float FloatValue()
        {
            return float.Parse(StringValue, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        internal int IntValue()
        {
            return int.Parse(StringValue, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A new entity of the kind the file names; kinds the reader does not know come as plain
        /// DXFEntity, carrying only their name.
        /// </summary>
        internal DXFEntity CreateEntity(string type)
        {
            DXFEntity entity;
            switch (type)
            {
                case "LINE": entity = new DXFLine(); break;
                case "CIRCLE": entity = new DXFCircle(); break;
                case "ARC": entity = new DXFArc(); break;
                case "ELLIPSE": entity = new DXFEllipse(); break;
                case "LWPOLYLINE": entity = new DXFLWPolyLine(); break;
                case "POLYLINE": entity = new DXFPolyLine(); break;
                case "VERTEX": entity = new DXFVertex(); break;
                case "SPLINE": entity = new DXFSpline(); break;
                case "SOLID": entity = new DXFSolid(); break;
                case "MLINE": entity = new DXFMLine(); break;
                case "MLINESTYLE": entity = new DXFMLineStyle(); break;
                case "LAYER": entity = new DXFLayer(); break;
                default: entity = new DXFEntity(); break;
            }
            entity.Converter = this;
            entity.strDXFEntityType = type;
            return entity;
        }

        /// <summary>
        /// Whether a line type name draws dashes; BYLAYER takes the layer's line type.
        /// </summary>
        internal bool IsDashed(string lineType, string layer)
        {
            if (lineType == null || lineType.Equals("BYLAYER", StringComparison.OrdinalIgnoreCase))
            {
                lineType = FTables?.Entities.OfType<DXFLayer>().FirstOrDefault(l => l.strName == layer)?.strLineType;
            }
            return !string.IsNullOrEmpty(lineType)
                && !new[] { "CONTINUOUS", "BYLAYER", "BYBLOCK" }.Contains(lineType.ToUpperInvariant());
        }
    }

    /// <summary>
    /// An entity of the file. ReadProperty is called once for each of its group code pairs.
    /// </summary>
    public class DXFEntity
    {
        public CADImage Converter;

        /// <summary>
        /// The name the file gives the entity: "LINE", "SEQEND", "MTEXT", ...
        /// </summary>
        public string strDXFEntityType;

        public virtual void ReadProperty()
        {
        }
    }

    /// <summary>
    /// A drawn entity: it has a layer and a line type.
    /// </summary>
    public class DXFVisibleEntity : DXFEntity
    {
        private string mLayer;
        private string mLineType;

        public override void ReadProperty()
        {
            switch (Converter.nGroupCode)
            {
                case 8:
                    mLayer = Converter.StringValue;
                    break;
                case 6:
                    mLineType = Converter.StringValue;
                    break;
            }
        }

        /// <summary>
        /// Whether the entity's line type, or its layer's, draws dashes.
        /// </summary>
        protected bool bDashed => Converter.IsDashed(mLineType, mLayer);

        /// <summary>
        /// Stores the coordinate of the pair just read (x codes 10-18, y codes 20-28) into point.
        /// </summary>
        protected void ReadCoordinate(ref SFPoint point)
        {
            if (Converter.nGroupCode < 20)
            {
                point.X = Converter.FloatValue();
            }
            else
            {
                point.Y = Converter.FloatValue();
            }
        }
    }

    /// <summary>
    /// A layer of the TABLES section: its name and line type.
    /// </summary>
    internal class DXFLayer : DXFEntity
    {
        internal string strName;
        internal string strLineType;

        public override void ReadProperty()
        {
            switch (Converter.nGroupCode)
            {
                case 2:
                    strName = Converter.StringValue;
                    break;
                case 6:
                    strLineType = Converter.StringValue;
                    break;
            }
        }
    }

    /// <summary>
    /// A section of the file and its entities, or (Complex) the whole file and its sections.
    /// </summary>
    public class DXFSection : DXFEntity
    {
        public bool Complex;

        public List<DXFEntity> Entities = new List<DXFEntity>();

        /// <summary>
        /// Reads from the stream: the whole file when Complex, else one section up to its ENDSEC.
        /// </summary>
        public void ReadState()
        {
            if (Complex)
            {
                while (Converter.Next())
                {
                    if (Converter.nGroupCode != 0 || Converter.StringValue != "SECTION" || !Converter.Next())
                    {
                        continue;
                    }
                    var section = new DXFSection() { Converter = Converter, strDXFEntityType = Converter.StringValue };
                    section.ReadState();
                    Entities.Add(section);
                    switch (section.strDXFEntityType)
                    {
                        case "ENTITIES": Converter.FEntities = section; break;
                        case "OBJECTS": Converter.FObjects = section; break;
                        case "TABLES": Converter.FTables = section; break;
                    }
                }
                return;
            }

            var more = Converter.Next();
            while (more && !(Converter.nGroupCode == 0 && Converter.StringValue == "ENDSEC"))
            {
                if (Converter.nGroupCode != 0)
                {
                    more = Converter.Next();
                    continue;
                }
                var entity = Converter.CreateEntity(Converter.StringValue);
                while ((more = Converter.Next()) && Converter.nGroupCode != 0)
                {
                    entity.ReadProperty();
                }
                Entities.Add(entity);
            }
        }

        /// <summary>
        /// Calls proc for each entity of the section, in file order.
        /// </summary>
        public void Invoke(Action<DXFEntity> proc, CADIterate iterate)
        {
            foreach (var entity in Entities)
            {
                proc(entity);
            }
        }
    }
}
