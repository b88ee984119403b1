using System;
using Foundation;

namespace PhotoEraser.Mac
{
    ///
    /// Data structure for path command with associated parameter values
    ///
    public class Token : NSObject 
    {
        public char command;
        /// <summary>
        /// Fixed room for maxParameters values; a 65th addValue throws IndexOutOfRangeException.
        /// </summary>
        public float[] values = new float[maxParameters];
        int valuesCount=0;
        const int maxParameters = 64;

        /// Constructor.
        ///
        /// @param commandChar     Command character which groups all paramters
    
        public Token(char commandChar)
        {
            initWithCommand(commandChar);
        }

        /// Designated initializer.
        ///
        /// @param commandChar     Command character which groups all paramters
    
        private void initWithCommand(char commandChar)
        {
            command = commandChar;
        }
    
        /// Adds parameter value to token
        ///
        /// @param v     Parameter value
    
        public void addValue(float v)
        {
            values[valuesCount] = v;
            ++valuesCount;
        }

        /// Returns parameyer value from token at given index
        ///
        /// @param index      Parameter index
    
        public float parameter(int index)
        {
            // No check against valuesCount: an index past the added values but under 64 returns 0.
            return values[index];
        }

        /// Number of parameter values in this token
        ///
        /// @return     Number of values
    
        public int valence 
        {
            get {
                return valuesCount;
            }
        }
    
        /// Checks if number of values return by valence equals target valence
        ///
        /// @param targetValence     Desired number of values
        ///
        /// @return                  Bool, true if equals

        public bool doesValenceMatch(int targetValence) 
        {
            // A mismatch is logged and reported as false, and the draw methods then skip the
            // token.
            var val = valence;
            if (val == targetValence)
                return true;
        
            Console.WriteLine("*** PocketSVG Error: " + val + " parameters for " + command.ToString() + " command, expected " + targetValence);
            return false;
        }

    }
}
