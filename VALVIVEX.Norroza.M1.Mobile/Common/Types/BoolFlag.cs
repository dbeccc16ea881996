using System;

namespace VALVIVEX.Norroza.M1.Mobile.Common.Types
{
    /// <summary>
    /// This structure is used like a bool. 
    /// It implements additional methods that handels the increment / decrement of an internal counter
    /// The internal counter is a unsigned integer with an maximum value of 18 quintillion (zwillion $$;).
    /// It can not be decremented silly.
    /// When someone is calling the True method (Increment of the counter), than  e.g. another method must call six time the False method (decrment of the counter) to unset the flag
    /// $$ - http://en.wikipedia.org/wiki/Orders_of_magnitude_(numbers) - A trillion is (European Union) 10^18. A quintillion is (US) 10^18. In short: Thats enough for everyone. 
    /// </summary>
    public struct BoolFlag
    {
        #region Member

        //this uint64 can point to ~ 18 quintillion ($$)
        private UInt64 counter; 

        #endregion

        #region Constructors

        /// <summary>
        /// A true value starts the counter at 1, a false value at 0.
        /// </summary>
        private BoolFlag(Boolean b)
        {
            if (b == true)
                counter = 1;
            else
                counter = 0;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Resets the internal counter
        /// </summary>
        public void Reset()
        {
            // Clears all outstanding True calls at once, however many there were.
            counter = 0;
        }

        /// <summary>
        /// Returns true if the counter is > 0
        /// </summary>
        /// <returns></returns>
        private Boolean GetBool()
        {
            if (counter > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Used to increment the internal counter by 1
        /// </summary>
        public void True()
        {
            // Assigning to this replaces the whole struct with the incremented copy. Because
            // BoolFlag is a struct, calling True or False on a copy, such as one returned by a
            // property, changes only that copy.
            this++;
        }

        /// <summary>
        /// Used to decrement the internal counter
        /// </summary>
        public void False()
        {
            // The flag stays set until False has been called as often as True: two True calls and
            // one False still read as true.
            this--;
        }

        #endregion

        #region Operators

        /// <summary>
        /// Initializes the structure with an boolean value
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public static implicit operator BoolFlag(Boolean b)
        {
            return new BoolFlag(b);
        }

        /// <summary>
        /// Implicit conversion of the structure to a boolean value
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public static implicit operator Boolean(BoolFlag b)
        {
            return b.GetBool() == false ? false : true;
        }

        /// <summary>
        /// Equals method to compare BoolFlags.
        /// </summary>
        public static Boolean operator ==(BoolFlag first, BoolFlag second)
        {
            // Only set or unset is compared, never the count: counters of 1 and 5 are equal.
            return first.GetBool() == second.GetBool();
        }


        /// <summary>
        /// NotEquals method to compare BoolFlags.
        /// </summary>
        public static Boolean operator !=(BoolFlag first, BoolFlag second)
        {
            return first.GetBool() != second.GetBool();
        }

        /// <summary>
        /// Increment operator. ++flag
        /// </summary>
        public static BoolFlag operator ++(BoolFlag flag)
        {
            if (flag.counter + 1 > UInt64.MaxValue)
                throw new OverflowException();
            else
                flag.counter++;

            return flag;
        }

        /// <summary>
        /// Decrement operator. --flag
        /// </summary>
        /// <param name="flag"></param>
        /// <returns></returns>
        public static BoolFlag operator --(BoolFlag flag)
        {
            // At zero the counter stays at zero, so extra False calls are ignored and one True
            // sets the flag again.
            if (flag.counter > 0)
                flag.counter--;

            return flag;
        }

        public static Boolean operator !(BoolFlag first)
        {
            return !first.GetBool();
        }

        public override bool Equals(object obj)
        {
            // Agrees with == in ignoring the counter value.
            if (!(obj is BoolFlag))
                return false;
            else
                return this.GetBool() == ((BoolFlag)obj).GetBool();
        }

        #endregion
    }
}
