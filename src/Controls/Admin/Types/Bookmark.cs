/*
 * Serializable holder for a named, numbered rectangular extent given by its minimum and maximum X
 * and Y. It can be built empty, from individual values, or copied from a
 * Talbenor.Configuration.Bookmark. Its public property names match those of MapExtent.
 */
using System;

namespace Talbenor.Web.UI.Controls.Admin.Types
{
    [Serializable]
    public class Bookmark
    {
        private string m_name;
        private double m_minX;
        private double m_minY;
        private double m_maxX;
        private double m_maxY;
        private int m_ID;



        /// <summary>
        /// Leaves the name null and every coordinate and the id at zero.
        /// </summary>
        public Bookmark() { }

        /// <summary>
        /// The id comes last here, while MapExtent takes it straight after the name; values are
        /// stored as given, and nothing checks that min is below max.
        /// </summary>
        public Bookmark(string name,  double minX, double minY, double maxX, double maxY, int ID)
        {
            m_name = name;
            m_minX = minX;
            m_minY = minY;
            m_maxX = maxX;
            m_maxY = maxY;
            m_ID = ID;
        }

        /// <summary>
        /// Reads configBookMark and its Extent directly, so a null for either throws
        /// NullReferenceException.
        /// </summary>
        public Bookmark(Talbenor.Configuration.Bookmark configBookMark)
        {
            m_name = configBookMark.Name;
            m_minX = configBookMark.Extent.MinX;
            m_minY = configBookMark.Extent.MinY;
            m_maxX = configBookMark.Extent.MaxX;
            m_maxY = configBookMark.Extent.MaxY;
            m_ID = configBookMark.Id;
        }

        public string extentName
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public double minX
        {
            get { return m_minX; }
            set { m_minX = value; }
        }

        public double minY
        {
            get { return m_minY; }
            set { m_minY = value; }
        }
        public double maxX
        {
            get { return m_maxX; }
            set { m_maxX = value; }
        }
        public double maxY
        {
            get { return m_maxY; }
            set { m_maxY = value; }
        }

        public int extentId
        {
            get { return m_ID; }
            set { m_ID = value; }
        }


    }
}
