/*
 * Internal game object collection; Add returns the linked list node that Remove takes, so callers
 * keep that node.
 */
using System.Collections;
using System.Collections.Generic;

namespace QuaviBex.Game
{
    interface IGameObjectService : ICollection, IEnumerable<GameObject>
    {
        LinkedListNode<GameObject> Add(GameObject item);
        void Remove(LinkedListNode<GameObject> item);
    }
}
