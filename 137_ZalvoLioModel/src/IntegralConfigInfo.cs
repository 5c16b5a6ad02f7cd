/*
 * Loads forum points rules from IntegralConfig.config in the web application root, and writes a
 * file of default rules first if none exists. Each non-blank line is matched by the keyword it
 * contains and split on spaces. Single-value rules become floats, while the reply and topic-grade
 * rules become Hashtables whose values stay strings. Lines with no known keyword are ignored, and
 * a keyword that appears again replaces the earlier result.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Web;

namespace ZalvoLio.Model
{
    [Serializable]
    public class IntegralConfigInfo
    {
        public IntegralConfigInfo()
        {
            // MapPath is reached through HttpContext.Current, so this object can only be built
            // while a web request is being handled.
            string path = HttpContext.Current.Server.MapPath("~/IntegralConfig.config");
            if (!File.Exists(path))
            {
                File.WriteAllText(path, "BBS_AddTopic 3\r\n                                BBS_ReplayTopic 1 0.5\r\n                                BBS_EliteTopic 2\r\n                                BBS_TopicGrade 3-3.5|0.3 3.5-4|0.5 4-4.5|0.7 4.5-5|1");
            }
            StreamReader reader = null;
            try
            {
                reader = new StreamReader(path, System.Text.Encoding.Default);
                while (!reader.EndOfStream)
                {
                    string str = reader.ReadLine();
                    if (!string.IsNullOrWhiteSpace(str))
                    {
                        // Matching uses Contains, so a keyword counts anywhere on the line. The
                        // checks run in this order and the first match wins.
                        if (str.Contains("BBS_AddTopic"))
                        {
                            // RemoveEmptyEntries drops the indentation and repeated spaces of the
                            // default text. float.Parse uses the current culture.
                            this.AddTopicIntegral = float.Parse(str.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1]);
                        }
                        else if (str.Contains("BBS_ReplayTopic"))
                        {
                            // From BBS_ReplayTopic 1 0.5 the tokens are the keyword, 1 and 0.5,
                            // giving ReplayIntegral 1 and PostIntegral 0.5.
                            string[] tokens = str.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            Hashtable replayIntegrals = new Hashtable();
                            replayIntegrals.Add("ReplayIntegral", tokens[1]);
                            replayIntegrals.Add("PostIntegral", tokens[2]);
                            this.ReplayTopicIntegral = replayIntegrals;
                        }
                        else if (str.Contains("BBS_EliteTopic"))
                        {
                            this.EliteTopicIntegral = float.Parse(str.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1]);
                        }
                        else if (str.Contains("BBS_TopicGrade"))
                        {
                            Hashtable gradeIntegrals = new Hashtable();
                            string[] tokens = str.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            for (int i = 0; i < tokens.Length; i++)
                            {
                                if (tokens[i] != "BBS_TopicGrade")
                                {
                                    // A token such as 3-3.5|0.3 splits into the key 3-3.5 and the
                                    // value 0.3. A repeated range key makes Hashtable.Add throw.
                                    string[] rangeAndPoints = tokens[i].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                                    gradeIntegrals.Add(rangeAndPoints[0], rangeAndPoints[1]);
                                }
                            }
                            this.TopicGradeIntegral = gradeIntegrals;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        public float AddTopicIntegral { get; set; }

        public float EliteTopicIntegral { get; set; }

        public Hashtable ReplayTopicIntegral { get; set; }

        public Hashtable TopicGradeIntegral { get; set; }
    }
}
