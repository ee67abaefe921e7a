using System;
using System.Collections.Generic;
using System.Linq;

namespace TELVENIA.Device
{
    /// <summary>
    /// Moves the children up one level to the removed parent's own parent. If any assignment
    /// throws, all children are put back under the removed parent.
    /// </summary>
    public class ChildRemoverToNext : IChildRemover
    {
        public bool RemoveChildren(IParent parent, Base device)
        {
            Component parentComponent = parent as Component;
            // Returns false without changing anything when the parent is not a Component or has no
            // parent of its own.
            if (parentComponent == null || parentComponent.Parent == null)
                return false;

            IParent nextParent = parentComponent.Parent;

            // Need a list instead of the GetChildren-Enumerator because we wanna modify the parameter of the object the enumerator is iterating over.
            List<Component> children = device.Components.GetChildren(parent).ToList();
            try
            {
                foreach (Component child in children)
                {
                    child.Parent = nextParent;
                }
            }
            catch (InvalidOperationException)
            {
                foreach (Component child in children)
                {
                    child.Parent = parent;
                }
                return false;
            }
            return true;
        }
    }
}
