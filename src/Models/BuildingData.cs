/*
 * Plain data classes for a building, its photos and the links between buildings, with string
 * defaults so that a new instance holds empty text rather than null. BuildingData carries the By
 * and PNamn fields also found on Ort, plus notes, a done flag, canvas position and colors; only
 * ParentLabelId may be null.
 */
using System.Collections.Generic;

namespace Bygdeinventering.Models
{
    public class PhotoData
    {
        /// <summary>
        /// PhotoViewerWindow opens this as an absolute URI, so a relative path fails to load there.
        /// </summary>
        public string ImagePath { get; set; } = string.Empty;
        public string Caption { get; set; } = string.Empty;
    }

    public class BuildingLinkData
    {
        public string SourceLabelId { get; set; } = string.Empty;
        public string TargetLabelId { get; set; } = string.Empty;
        public string ColorHex { get; set; } = "#FF0000FF";
    }

    public class BuildingData
    {
        public string? ParentLabelId { get; set; }
        public int ByggId { get; set; }
        public string LabelId { get; set; } = string.Empty;
        public string LabelText { get; set; } = string.Empty;
        public string By { get; set; } = string.Empty;
        public string PNamn { get; set; } = string.Empty;
        public string Fritext { get; set; } = string.Empty;
        public string AttGora { get; set; } = string.Empty;
        public string Fran { get; set; } = string.Empty;
        public string Till { get; set; } = string.Empty;
        public bool Klar { get; set; }
        public bool IsInCanvas { get; set; }
        public double CanvasLeft { get; set; }
        public double CanvasTop { get; set; }
        public string GroupColorHex { get; set; } = "#FF0000FF";
        public string BorderColorHex { get; set; } = "#FF000000";
        public string BackgroundColorHex { get; set; } = "#FFD3D3D3";

        public List<PhotoData> Photos { get; set; } = new List<PhotoData>();
    }
}
