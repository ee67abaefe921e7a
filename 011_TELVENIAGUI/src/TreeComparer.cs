using System.Collections;
using System.Windows.Forms;

namespace TELVENIA.GUI
{
    /// <summary>
    /// This class is an implementation of the 'IComparer' interface.
    /// </summary>
    class TreeComparer : IComparer
    {
        private readonly QuaraTro.Controls.DataTreeView _btv;

        public TreeComparer(QuaraTro.Controls.DataTreeView btv)
        {
            _btv = btv;
            
        }
        /// <summary>
        /// Compares two nodes by the Id of the components they show.
        /// </summary>
        public int Compare(object x, object y)
        {
            TreeNode tx = x as TreeNode;
            TreeNode ty = y as TreeNode;
            // Non-TreeNode items and nodes not showing a Component sort after valid ones.
            if (tx == null)
            {
                return 1;
            }
            if (ty == null)
            {
                return -1;
            }

            // NodeToObject lookups run before the type checks, so every node compared must already
            // be mapped.
            var xx = _btv.NodeToObject[tx];
            var yy = _btv.NodeToObject[ty];

            var dx = xx as TELVENIA.Device.Component;
            var dy = yy as TELVENIA.Device.Component;

            if (dx == null)
            {
                return 1;
            }
            if (dy == null)
            {
                return -1;
            }
            // Ascending by Id; equal Ids return 0, so their relative order is left to the sort.
            if(dx.Id < dy.Id)
            {
                return -1;
            }
            else if(dx.Id == dy.Id)
            {
                return 0;
            }
            else
            {
                return 1;
            }
            

        }

    }
}
