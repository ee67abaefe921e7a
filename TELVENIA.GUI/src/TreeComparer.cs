using System.Collections;
using System.Windows.Forms;

namespace TELVENIA.GUI
{
    /// <summary>
    /// This class is an implementation of the 'IComparer' interface: the node sorter of the
    /// component trees (QuaraTro.Controls.DataTreeView).
    /// </summary>
    class TreeViewComponentSorter : IComparer
    {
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
            // be mapped. The tree is the one the nodes belong to (a node being added to a sorted
            // collection has none yet: Mono compares it before it is attached).
            var btv = (QuaraTro.Controls.DataTreeView)(tx.TreeView ?? ty.TreeView);
            var xx = btv.NodeToObject[tx];
            var yy = btv.NodeToObject[ty];

            // The main window's tree shows DisplayComponents: they are compared by the component
            // they show.
            var dx = xx is DisplayComponent ? ((DisplayComponent)xx).OriginalComponent : xx as TELVENIA.Device.Component;
            var dy = yy is DisplayComponent ? ((DisplayComponent)yy).OriginalComponent : yy as TELVENIA.Device.Component;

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
