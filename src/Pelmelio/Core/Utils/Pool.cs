using System;
using System.Collections.Generic;

namespace Pelmelio.Core.Utils.Extensions
{
    /// <summary>
    /// A pool of reusable objects made by a factory; it starts filled with initialSize of them.
    /// </summary>
    public class Pool<T>
    {
        private readonly Stack<T> items = new Stack<T>();

        public Pool(Func<T> factory, int initialSize)
        {
            for (int i = 0; i < initialSize; i++)
                items.Push(factory());
        }
    }
}
