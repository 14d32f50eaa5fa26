/*
 * Maps a panel index and a study index to the ordered list of table fields to show for that study.
 * AddField creates the inner dictionaries on demand and appends, while GetFieldList only reads and
 * returns null for any unknown panel or study.
 */
using System.Collections.Generic;

namespace SelreVel.Charts.Models
{
    public class ChartTableFieldTemplate
    {
        /// <summary>
        /// The member order fixes the integer codes that AddField casts from: StudyLine is 0 and
        /// Scale is 6.
        /// </summary>
        public enum FieldType { StudyLine, TriggerPrice, TriggerTrend, RefBarTime, TradingDate, NextOpenTime, Scale};
        public string FieldName;
        public FieldType Type;
        public string LineLabel;
    }

    //[key: panelIndex, value: [key: studyIndex, value:fieldTempletes]]
    public class ChartTableTemplate
    {
        Dictionary<int, Dictionary<int, List<ChartTableFieldTemplate>>> m_template;

        public ChartTableTemplate()
        {
            m_template = new Dictionary<int,Dictionary<int, List<ChartTableFieldTemplate>>>();
        }
        /// <summary>
        /// Repeated calls with the same indices append to the same list, so fields keep the order
        /// in which they were added. Duplicates are not checked.
        /// </summary>
        public void AddField(string name, int panelIndex, int studyIndex, int fieldType,string lineLabel)
        {
            Dictionary<int, List<ChartTableFieldTemplate>> studyList = null;
            if (m_template.ContainsKey(panelIndex))
            {
                studyList = m_template[panelIndex];
            }
            else
            {
                studyList=new Dictionary<int,List<ChartTableFieldTemplate>>();
                m_template.Add(panelIndex, studyList);
            }

            List<ChartTableFieldTemplate> fieldList = null;
            if (studyList.ContainsKey(studyIndex))
            {
                fieldList = studyList[studyIndex];
            }
            else
            {
                fieldList = new List<ChartTableFieldTemplate>();
                studyList.Add(studyIndex, fieldList);
            }
            ChartTableFieldTemplate field = new ChartTableFieldTemplate();
            field.FieldName = name;
            // The int is cast without a range check. A value outside 0 to 6 is stored as an
            // unnamed FieldType value.
            field.Type = (ChartTableFieldTemplate.FieldType)fieldType;
            field.LineLabel = lineLabel;
            fieldList.Add(field);
        }
        /// <summary>
        /// Returns the stored list itself, not a copy, so changes to it alter the template.
        /// </summary>
        public List<ChartTableFieldTemplate> GetFieldList(int panelIndex, int studyIndex)
        {
            Dictionary<int, List<ChartTableFieldTemplate>> studyList=null;
            if (m_template.ContainsKey(panelIndex))
            {
                studyList = m_template[panelIndex];
            }
            if (studyList == null)
                return null;
            List<ChartTableFieldTemplate> fieldList = null;
           if(studyList.ContainsKey(studyIndex))
           {
               fieldList = studyList[studyIndex];
           }
           return fieldList;
        }
    }

}
