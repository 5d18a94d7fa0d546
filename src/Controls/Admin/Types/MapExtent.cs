/*
 * Serializable container for a name, an id and X/Y bounds, with the same public property names as
 * Bookmark. Unlike Bookmark, it has no constructor that copies from a configuration object.
 */
using System;

namespace Talbenor.Web.UI.Controls.Admin.Types
{
    [Serializable]
    public class MapExtent
    {
        private int m_id;
        private string m_name;
        private double m_minX;
        private double m_minY;
        private double m_maxX;
        private double m_maxY;

        /// <summary>
        /// Leaves the name null and all numbers at zero.
        /// </summary>
        public MapExtent() { }

        /// <summary>
        /// The id comes second, straight after the name, whereas Bookmark takes it last; no check
        /// orders min before max.
        /// </summary>
        public MapExtent(string name, int id, double minX,double minY, double maxX, double maxY)
        {
            m_name = name;
            m_minX = minX;
            m_minY = minY;
            m_maxX = maxX;
            m_maxY = maxY;
            m_id = id;
        }

        public string extentName
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public int extentId
        {
            get { return m_id; }
            set { m_id = value; }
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

    }
}
