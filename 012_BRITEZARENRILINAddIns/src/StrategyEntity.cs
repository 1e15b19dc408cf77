/*
 * Holds one strategy attached to a KLinePortion: its name, fixed at construction and used as its
 * unique key, and its latest computed result. It also holds the title rectangle and the outline
 * path that KLinePortion.Draw rebuilds for flag and interval strategies, which DrawActiveObject
 * then hit-tests to show hover boxes.
 */
using BRITEZA.CoreManagement;

namespace BRITEZA.RENRILIN.AddIns
{
    class StrategyEntity
    {
        string name;
        StrategyResult result;
        System.Drawing.RectangleF titleBounds;
        System.Drawing.Drawing2D.GraphicsPath path;

        public StrategyEntity(string name)
        {
            this.name = name;
        }
        public string Name
        {
            get
            {
                return name;
            }
        }
        public StrategyResult Result
        {
            get
            {
                return result;
            }
            set
            {
                result = value;
            }
        }
        public System.Drawing.RectangleF TitleBounds
        {
            get
            {
                return titleBounds;
            }
            set
            {
                titleBounds = value;
            }
        }
        public System.Drawing.Drawing2D.GraphicsPath Path
        {
            get
            {
                return path;
            }
            set
            {
                path = value;
            }
        }
    }
}
