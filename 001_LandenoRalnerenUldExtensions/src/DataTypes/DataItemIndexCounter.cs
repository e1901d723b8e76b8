/*
 * Hands out 1, 2, 3 and so on. One instance is shared across a whole tree walk, so indexes stay
 * unique within it.
 */
namespace Landeno.Ralneren.UldExtensions.DataTypes
{
    internal class DataItemIndexCounter
    {
        private int _counter;
        
        public DataItemIndexCounter()
        {
            _counter = 0;
        }

        public int NextIndex()
        {
            return ++_counter;
        }
    }
}
