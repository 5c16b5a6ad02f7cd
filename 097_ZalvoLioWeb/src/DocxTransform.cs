/*
 * Provides the package-reading helpers and the XSLT transform that DocxHtmlToPage uses. It also
 * has instance methods that the stylesheet can call once an instance is registered as an XSLT
 * extension object. The static _getPartByType overloads find the first part linked by a given
 * relationship type, starting either from the package root or from a given part. _Transform writes
 * the transformed output as UTF-8. The part field must be set to the main document part before the
 * transform runs, because getImagePath reads its relationships.
 */
using System;
using System.IO;
using System.Text;
using System.Web;

#region 说明：
// DocxTransform used to transform Docx to html pages.
#endregion

public class DocxTransform
{
    /// <summary>
    /// Set by the caller before the transform; if it is null, getImagePath fails with a
    /// DocxTransform-prefixed exception.
    /// </summary>
    public System.IO.Packaging.PackagePart part;

    public DocxTransform()
    { }

    /// <summary>
    /// get absolute uri
    /// </summary>
    /// <param name="rId"></param>
    /// <returns></returns>
    public string getImagePath(string rId)
    {
        try
        {
            string path = "";
            // Returns the relationship's target URI as stored, without resolving it; an unknown id
            // gives an empty string.
            foreach (System.IO.Packaging.PackageRelationship ship in part.GetRelationships())
            {
                if (ship.Id.Equals(rId))
                {
                    path = ship.TargetUri.ToString();
                    break;
                }
            }
            return path;
        }
        catch (Exception e)
        {
            throw new Exception("DocxTransform. " + e.Message);
        }
    }

    /// <summary>
    /// EMU (English Metric Unit). 1Px=9525EMU 
    ///	1440 twips = 1 inch 1 twip = 1/1440 inch
    /// </summary>
    /// <param name="emuSize"></param>
    /// <returns></returns>
    public string convertSize(string emuSize)
    {
        // Dividing by 360000 turns EMUs into centimetres, so "720000" gives "2". The comma
        // replacement keeps a decimal point under cultures that use a comma separator, so "540000"
        // gives "1.5" rather than "1,5".
        return Convert.ToString(Convert.ToDouble(emuSize) / 360000).Replace(",", ".");
    }
    public static void _Transform(System.Xml.XmlDocument doc, string xsltPath, System.Xml.Xsl.XsltArgumentList arg, string outPath)
    {
        try
        {
            System.Xml.Xsl.XslCompiledTransform trans = new System.Xml.Xsl.XslCompiledTransform();
            // This overload loads with the default XsltSettings, so document() and script are off;
            // DocxHtmlToPage uses the other overload.
            trans.Load(xsltPath);
            System.Xml.XmlTextWriter tw = new System.Xml.XmlTextWriter(outPath, Encoding.UTF8);

            trans.Transform(doc, arg, tw);
            tw.Flush();
            // Any failure is rethrown as a new Exception that carries only the original message
            // behind a class prefix.
            tw.Close();
        }
        catch (Exception e)
        {
            throw new Exception("DocxTransform. " + e.Message);
        }
    }

    /// <summary>
    /// use Transform
    /// </summary>
    /// <param name="doc">source document</param>
    /// <param name="xsltPath">xslt path</param>
    /// <param name="arg">ExtensionObjects</param>
    /// <param name="set">XsltSettings</param>
    /// <param name="outPath">out path</param>
    public static void _Transform(System.Xml.XmlDocument doc, string xsltPath, System.Xml.Xsl.XsltArgumentList arg, System.Xml.Xsl.XsltSettings set, string outPath)
    {
        try
        {
            System.Xml.Xsl.XslCompiledTransform trans = new System.Xml.Xsl.XslCompiledTransform();
            // The settings come from the caller, and no resolver is passed for the stylesheet.
            trans.Load(xsltPath, set, null);
            System.Xml.XmlTextWriter tw = new System.Xml.XmlTextWriter(outPath, Encoding.UTF8);

            trans.Transform(doc, arg, tw);
            tw.Flush();
            tw.Close();
        }
        catch (Exception e)
        {
            throw new Exception("DocxTransform." + e.Message);
        }
    }

    /// <summary>
    /// get package part by type
    /// </summary>
    /// <param name="pkg"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public static System.IO.Packaging.PackagePart _getPartByType(System.IO.Packaging.Package pkg, string type)
    {
        // Only the first relationship of the type is used, since the loop breaks after it; null is
        // returned when the package has none.
        System.IO.Packaging.PackagePart part = null;

        foreach (System.IO.Packaging.PackageRelationship pr in
            pkg.GetRelationshipsByType(type))
        {
            // Absolute URI not allowed. The URI need convert
            System.Uri packuri = System.IO.Packaging.PackUriHelper.ResolvePartUri(new System.Uri("/", System.UriKind.Relative), pr.TargetUri);
            part = pkg.GetPart(packuri);
            break;
        }
        return part;
    }
    public static System.IO.Packaging.PackagePart _getPartByType(System.IO.Packaging.Package pkg, string type, System.IO.Packaging.PackagePart part)
    {
        // Same first-match rule, but the relationships are read from the given part, and each
        // target is resolved against that part's folder by _getAbsoluteUri.
        System.IO.Packaging.PackagePart mypart = null;
        foreach (System.IO.Packaging.PackageRelationship pr in
            part.GetRelationshipsByType(type))
        {
            System.Uri packuri = _getAbsoluteUri(pr);
            mypart = pkg.GetPart(packuri);
            break;
        }

        return mypart;
    }

    /// <summary>
    /// 将PackageRelation的相对路径封装为绝对路径
    /// </summary>
    /// <param name="relation"></param>
    /// <returns></returns>
    private static Uri _getAbsoluteUri(System.IO.Packaging.PackageRelationship relation)
    {
        string targetPath = relation.TargetUri.ToString();

        // For example, the source "/word/document.xml" gives the folder "/word".
        string sourceFolder = relation.SourceUri.ToString().Substring(0, relation.SourceUri.ToString().LastIndexOf("/"));

        //External Path Return null
        #region
        if (targetPath.StartsWith("http://"))
            return null;
        #endregion

        //Absolute Path
        string fileName = targetPath.Substring(targetPath.LastIndexOf("/") + 1);
        //Path without FileName
        string path = targetPath.Substring(0, targetPath.LastIndexOf("/") + 1);
        //清除..（在上级目录查找。"."表示当前目录，".."表示父目录）
        while (path.StartsWith("../"))
        {
            // Each leading "../" drops one folder from the source and three characters from the
            // path. For example, the target "../x/y.xml" from "/word" leaves the folder "" and the
            // path "x/", giving "/x/y.xml", while "styles.xml" gives "/word/styles.xml".
            sourceFolder = sourceFolder.Substring(0, sourceFolder.LastIndexOf("/"));
            path = path.Substring(3);
        }

        //Source,and Target are in different folder.Target is in the parents folder, 
        return new Uri(sourceFolder + "/" + path + fileName, System.UriKind.Relative);
    }
}
