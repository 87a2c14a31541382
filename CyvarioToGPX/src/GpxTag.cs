/*
 * Holds the fixed strings used as GPX element and attribute names, plus the URIs, prefixes and
 * local names of two extension namespaces. Each prefix ends in a colon, so joining it to a local
 * name gives a qualified name.
 */
namespace CyvarioToGPX
{
    public static class GpxTag
    {
        /// <summary>
        /// Unprefixed names; lat, lon and href are attributes in the GPX schema rather than
        /// elements.
        /// </summary>
        internal const string gpx = "gpx",

        xref = "xref",
        link = "link",
        href = "href",
        text = "text",
        wpt = "wpt",
        rtept = "rtept",
        trkpt = "trkpt",
        grppt = "grppt",

        lat = "lat",
        lon = "lon",

        ele = "ele",
        time = "time",
        name = "name",
        cmt = "cmt",
        desc = "desc",
        sym = "sym",

        extensions = "extensions",
        rte = "rte",
        trk = "trk",
        trkseg = "trkseg";

        public const string fug_namespace = "http://fugawi.com/fug";
        /// <summary>
        /// The prefix with its colon plus a local name gives, for example, "fug:depth".
        /// </summary>
        internal const string fug_ns = "fug:",
        fug_depth = "depth",
        fug_temperature = "temperature",
        fug_line = "line",
        fug_color = "color",
        fug_width = "width",
        fug_dash = "dash",
        fug_guid = "guid",
        fug_wptgroup = "wpt_group",
        fug_wptroutes = "wpt_routes",
        fug_raygrp = "ray_grp",
        fug_grppoits = "grp_points";

        internal const string ray_namespace = "http://www.cyvario.com";
        /// <summary>
        /// Same pattern as the other extension set, so "cyvario:" plus "WaterDepth" gives
        /// "cyvario:WaterDepth".
        /// </summary>
        internal const string ray_ns = "cyvario:",
            ray_depth = "WaterDepth",
            ray_temperature = "WaterTemp",
            ray_color = "Colour",
            ray_guid = "GUID",
            ray_group_name = "GroupName",
            ray_group_guid = "GroupGUID",
            ray_wpt_ext = "WaypointExtension",
            ray_rte_ext = "RouteExtension",
            ray_rtepoint_ext = "RoutePointExtension",
            ray_trk_ext = "TrackExtension",
            ray_trkpoint_ext = "TrackPointExtension";
    }
}
