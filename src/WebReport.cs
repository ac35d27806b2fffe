/*
 * Holds the shared definitions of a static report-building class: bare HTML tag names, two CSS
 * stylesheets kept as string constants, and two static fields for a file path and an options
 * object. Because the class is static and partial, these private members can be reached from every
 * part of the same class. The two fields hold one value for the whole application domain rather
 * than one per report.
 */
namespace Telvozo.MyFamilyTree {
    public static partial class WebReport {
        /// <summary>
        /// Each tag name is stored without angle brackets, so the constant is only the element
        /// name, such as p or h1.
        /// </summary>
        private const string PElement = "p";
        private const string H1Element = "h1";
        private const string H2Element = "h2";
        private const string H3Element = "h3";
        private const string DivElement = "div";
        private const string TableElement = "table";
        private const string TdElement = "td";
        private const string TheadElement = "thead";
        private const string TrElement = "tr";
        private const string ThElement = "th";
        private const string SpanElement = "span";
        private const string ImgElement = "img";
        private const string BrElement = "br";
        private const string HtmlElement = "html";
        private const string BodyElement = "body";
        private const string MetaElement = "meta";
        private const string TitleElement = "title";
        private const string HeadElement = "head";
        private const string BElement = "b";
        private const string PreElement = "pre";

        private const string Css = @"body{background-color:#FFF;font-family:""Segoe UI"", Calibri, Arial, sans-serif;font-size:10pt;line-height:1.2;color:#2E2E2E;padding:1em;}body,html{scrollbar-face-color:#FFF;scrollbar-shadow-color:#FFF;scrollbar-highlight-color:#FFF;scrollbar-3dlight-color:#FFF;scrollbar-darkshadow-color:#FFF;scrollbar-track-color:#FFF;scrollbar-arrow-color:#FFF;}h1,h2,h3{font-weight:lighter;font-family:""Segoe UI"", Calibri, Arial, sans-serif;padding:0;}h1{margin:0;padding:0;}h2,h3{font-size:14pt;margin:0;}h3{font-size:13pt;margin:10px 0;}table{border-collapse:collapse;width:100%;page-break-inside:auto;}th,td{border:1px gray solid;vertical-align:top;padding:.5em;}th{background-color:#F0F0F0;color:#2E2E2E;word-break:normal;word-wrap:normal;text-align:left;}tr a{cursor:pointer;text-decoration:none;}tr{page-break-inside:avoid;page-break-after:auto;}thead{display:table-header-group;}tbody{display:table-row-group;}.longtext{word-break:break-all;word-wrap:break-word;}.stable th{width:200px;text-align:left;}.mtable th{width:150px;text-align:left;}.btable th{width:200px;text-align:left;font-weight:400;background-color:#FFF;}.atable .imagecolumn{width:66px;}.atable .numbercolumn{width:50px;}.dtable{width:auto;max-width:100%;}.dtable th{width:100px;text-align:left;}.dtable td{width:250px;}pre{font-family:""Segoe UI"", Calibri, Arial, Helvetica, sans-serif;font-size:10pt;white-space:pre-line;word-wrap:break-word;}.tick{color:gray;margin:0 2px 0 -1px;}p.decade{line-height:1;border-left:2px gray solid;margin:0;padding:8px 0;}p.event{border-left:2px gray solid;margin:0;padding:3px 0 3px 20px;}.header td{border:0 #FFF solid;padding:0;}.footer{color:gray;font-size:10px;text-decoration:none;}.clearfix{clear:both;height:0;}.break{page-break-after:always;}.familycrest{float:left;margin-top:8px;margin-right:5px;height:58px;}.date{float:right;}.collapse{display:none;}.content{min-width:650px;margin:0 auto;}.photo{height:150px;}.avatar{height:40px;}.tableavatar{max-height:60px;max-width:60px;margin:3px;}.image{border:0;width:40px;}.userinfo{border:0;font-size:9pt;}.treechart{border-collapse:collapse;table-layout:fixed;width:100%;}.treechart td{border:0 #FFC0CB solid;min-height:20px;padding:2px;}.treechart tr{min-height:20px;}table .treenode{border:1px gray solid;background-color:#F8F8F8;}table .hconnect{border:1px gray solid;height:20px;border-width:0 1px 1px;}table .hbar{border:1px gray solid;border-width:0 0 1px;}table .vbarl{border:1px gray solid;border-width:0 0 0 1px;}table .vbarr{border:1px gray solid;border-width:0 1px 0 0;}table .vconnect{border:1px gray solid;height:20px;border-width:0 1px 0 0;}.gender{vertical-align:bottom;}.star{color:#FFD413;}@media print{.print{display:none;}table{border-width:0;}tr{page-break-inside:avoid;}}";
        /// <summary>
        /// The universal selector resets every element's margin and padding. Connector lines
        /// between tree nodes are drawn by the li :before and :after pseudo-elements, each half the
        /// item's width with a top border, so sibling lines meet at the centre. The ul ul :before
        /// rule adds the vertical line from a parent down to its children.
        /// </summary>
        private const string TreeCss = @"*{margin:0;padding:0;}.tree ul{padding-top:20px;position:relative;transition:all .5s;}.tree li{float:left;text-align:center;list-style-type:none;position:relative;transition:all .5s;padding:20px 5px 0;}.tree li:before,.tree li:after{content:'';position:absolute;top:0;right:50%;border-top:1px solid #ccc;width:50%;height:45px;z-index:-1;}.tree li:after{right:auto;left:50%;height:32px;border-left:1px solid #ccc;border-top:1px solid #ccc;}.tree li.top:before,.tree li.top:after{right:auto;left:50%;height:32px;border:0 none;}.tree li .only:before,.tree li .only:after{border:0 none;border-left:1px solid #ccc;}.tree li .only:before{display:none;}.tree li .only,{padding-top:0;}.tree li .last:before{border-right:1px solid #ccc;height:25px;}.tree ul ul:before{content:'';position:absolute;top:-12px;left:50%;border-left:1px solid #ccc;width:0;height:32px;z-index:-1;}.tree li a{border:1px solid #ccc;text-decoration:none;color:#666;font-family:arial, verdana, tahoma;font-size:11px;display:inline-block;background:#FFF;transition:all .5s;box-shadow:2px 2px 2px #888;padding:5px 10px;}.tree li p{text-decoration:none;color:#666;font-family:arial, verdana, tahoma;font-size:11px;background:#FFF;margin-top:3px;padding:5px 10px;}.tree li .first:before,.tree li .last:after,img{border:0 none;}";

        /// <summary>
        /// Static, so one path is shared by every method and call of the class until it is
        /// reassigned; it starts as null.
        /// </summary>
        private static string _htmlFilePath;
        /// <summary>
        /// Also a single shared value that starts as null until it is assigned.
        /// </summary>
        private static WebReportOptions _options;
    }
}
