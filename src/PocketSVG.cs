/*
 * Turns an SVG path string into a filled and stroked NSImage. parseData first rewrites the string
 * so each absolute L or C group has its own letter, splits it into number and command chunks, and
 * groups the numbers into one Token per command letter. generateBezierPath then walks those tokens
 * and builds an NSBezierPath. The fields lastPoint, lastControlPoint and controlPointType carry
 * the pen position and curve reflection state from one command handler to the next.
 * GetNSImageForVector runs both steps in that order and draws the path into a new image, turning
 * it by π when an F token asks for it.
 */
using System;
using Foundation;
using AppKit;
using ObjCRuntime;
using CoreGraphics;

namespace PhotoEraser.Mac
{
    ///
    /// Parses an SVG path string and draws it into an image
    ///
    public class PocketSVG : NSObject
    {
        public PocketSVG ()
        {
            shouldFlipImage = false;
        }
    

        ///
        /// Generates NSImage from SVG path
        ///
        /// @param style     Style defining fill, stroke, etc.
        /// @param vector     SVG path defining vector
        ///
        /// @return            NSImage of graph drawn according to SVG path

        public NSImage GetNSImageForVector(Style style, string vector)
        {
            // Besides returning tokens, parsing sets localTokensCount, which generateBezierPath uses
            // as the number of tokens to draw.
            Token[] inTokens = this.parseData(vector);
            // The image has the style's size, and path coordinates are drawn in that point space
            // with no scaling.
            var image = new NSImage (new CGSize ((nfloat)style.Width, (nfloat)style.Height));
            // LockFocus makes the image the drawing target, so the fill and stroke calls that
            // follow land in it; UnlockFocus must come before the image is used.
            image.LockFocus ();
            generateBezierPath (inTokens);
            style.Color.SetStroke();
            style.Color.SetFill();
            // Fill runs before Stroke, so the outline is drawn on top of the fill in the same
            // color.
            bezier.Fill();
            bezier.Stroke();
            image.UnlockFocus ();
            // A 180° turn flips the picture both vertically and horizontally; shouldFlipImage
            // keeps its last value across calls on this instance, since only an F token and the
            // constructor set it.
            if (shouldFlipImage) {
                return image.RotatedImageByRadians((nfloat)(Math.PI));
            }
            return image;
        }


        /// <summary>
        /// Puts the pen at the origin and clears the curve state, so the first S or T of a new path
        /// has no control point to mirror.
        /// </summary>
        public void reset()
        {
            lastPoint = new CGPoint(0,0);
            controlPointType = PocketSVGControlPoint.PocketSVGControlPointInvalid;
        }


        

        ///
        /// Parses the SVG path
        ///
        /// @param attribute     attribute defining SVG path
        ///
        /// @return           list of command tokens

        public Token[] parseData(string attr) 
        {
            modifyVectorIfNeeded(ref attr);
            localTokensCount=0;
            string[] chunks = new string[maxPathComplexity];

            int k=0;
            int chunkCount=0;
            while (k <attr.Length)
            {
                char unichar = attr[k];
                // remove whitespace
                if (unichar == ' ') {
                    k++;
                    continue;
                }
                
                var charString = string.Empty;
                // Commas only separate numbers and never become part of a chunk.
                if (unichar != ',') {
                    charString+= unichar.ToString();
                }
                
                // A number runs until the next space, minus, comma or command letter, but the
                // character right after e or E is always taken: "1e-3" stays one chunk while
                // "10-5" splits into "10" and "-5". A second '.' does not split, so "0.5.5" stays
                // one chunk and later fails to parse.
                if (!commandSet.Contains (unichar) && !unichar.Equals(',')) {
                    while (++k < attr.Length && !separatorSet.Contains(unichar = attr [k]) || (attr[k-1] == 'e' || attr[k-1] == 'E')){
                        charString+= unichar.ToString();
                    }
                } else {
                    k++;
                }
                
                if (charString.Length > 0)
                    chunks[chunkCount++] = charString;
            }
            
            // An empty or all-space string yields null with localTokensCount already 0, so
            // generateBezierPath draws nothing from it.
            if (chunkCount==0) {
                Console.WriteLine("*** PocketSVG Error: Path string is empty of tokens");
                return null;
            }
            
            // create tokenized version of path
            Token[] outTokens= new Token[maxPathComplexity];
            k=0;
            var chunk = chunks[k];
            // The path must start with a command letter; otherwise the check below returns null on
            // the first pass.
            char command = chunk[0];
            while (k < chunkCount)
            {
                if (!commandSet.Contains(command))
                    return null;
                
                var token=new Token(command);
                float f;
                // Each pass consumes the number chunks after one command; the assignment leaves
                // command holding the next letter, which the outer loop turns into the next token.
                while (++k < chunkCount && !commandSet.Contains(command = (chunk = chunks[k])[0]))
                {
                    if (float.TryParse(chunk,out f)){
                        // pathScale tracks the largest absolute value parsed, across every call on
                        // this instance.
                        pathScale = Math.Abs(f) > pathScale ? Math.Abs(f) : pathScale;
                        token.addValue(f);
                    }
                    else{
                        // Any chunk that is not a number rejects the whole path, and the count is
                        // cleared so nothing is drawn.
                        localTokensCount=0;
                        return null;
                    }
                }
                // The count is kept in the field rather than returned, and generateBezierPath loops
                // over that many entries.
                outTokens[localTokensCount++] = token;
            }
            return outTokens;
        }

        /// <summary>
        /// Inserts a repeated command letter where an absolute L or C carries more than one
        /// coordinate group. Example: "L1 2 3 4" becomes "L1 2 L3 4". On the third number j exceeds
        /// 2, and the letter goes in at k - length, where that number starts. k is not advanced,
        /// so scanning resumes on the last character of that number, now counted as the first of
        /// a new group. Lowercase l and c and the other commands are left as they are.
        /// </summary>
        void modifyVectorIfNeeded (ref string attr)
        {
            // j counts the numbers seen since the last command letter.
            int j=0;
            int k=0;
            char latestCommand = '\0';
            while (k <attr.Length)
            {
                char unichar = attr[k];
                // remove whitespace
                if (unichar == ' ') {
                    k++;
                    continue;
                }
                
                var charString = string.Empty;
                if (unichar != ',') {
                    charString+= unichar.ToString();
                }
                
                // Tokenizes exactly as parseData does, so the positions found here match the
                // chunks parseData will see.
                if (!commandSet.Contains (unichar) && !unichar.Equals(',')) {
                    while (++k < attr.Length && !separatorSet.Contains(unichar = attr [k]) || (attr[k-1] == 'e' || attr[k-1] == 'E')){
                        charString+= unichar.ToString();
                    }
                } else {
                    k++;
                }
                
                if (charString.Length > 0) {
                    if (commandSet.Contains (charString [0])) {
                        latestCommand = charString [0];
                        j = 0;
                    } else {
                        j++;
                    }

                    if (latestCommand == 'L' && j > 2) {
                        attr = attr.Insert (k - charString.Length, latestCommand.ToString());
                        j = 0;
                    } else if (latestCommand == 'C' && j > 6) {
                        attr = attr.Insert (k - charString.Length, latestCommand.ToString());
                        j = 0;
                    }
                }
            }
        }

        ///
        /// Creates NSBezierPath from the parsed command tokens
        ///
        /// @param inTokens     commands defining graph

        void generateBezierPath(Token[] inTokens) 
        {
            // A new path per call, and reset clears the pen and curve state, so nothing carries
            // over from an earlier vector.
            bezier = new NSBezierPath ();
            reset ();
            // process all commands in list
            for (int k=0; k<localTokensCount; k++){
                Token token = inTokens [k];
                char command = token.command;
                switch (command){
                case 'M':
                case 'm':
                    appendSVGMCommand (token);
                    break;
                // H, V and L share one handler, as do Q and T; each handler reads the letter again
                // to pick its case.
                case 'H':
                case 'h':
                case 'L':
                case 'l':
                case 'V':
                case 'v':
                    appendSVGLCommand (token);
                    break;
                case 'C':
                case 'c':
                    appendSVGCCommand (token);
                    break;
                case 'Q':
                case 'q':
                case 'T':
                case 't':
                    appendSVGQCommand (token);
                    break;
                case 'S':
                case 's':
                    appendSVGSCommand (token);
                    break;
                case 'Z':
                case 'z':
                    // Closing the subpath does not move lastPoint back to the subpath start, so a
                    // relative command after Z still offsets from the last drawn point.
                    bezier.ClosePath ();
                    break;
                // F is not an SVG command; it carries the flip flag read by GetNSImageForVector.
                case 'F':
                    appendSVGFCommand (token);
                    break;
                // A and a reach here: they tokenize as commands but have no handler, so they are
                // logged and skipped.
                default:
                    Console.WriteLine ("*** PocketSVG Error: Cannot process command : " + command.ToString());
                    break;
                }
            }
        }

        #region Command parsing support

        void appendSVGFCommand(Token token)
        {
            if (!token.doesValenceMatch(1))
                return;
            // Exactly one value is expected; 1 turns flipping on and any other number turns it
            // off.
            shouldFlipImage = token.parameter(0) == 1;
        }   
    
        void appendSVGMCommand(Token token)
        {
            // Any move ends a curve run, so a following S or T does not mirror a control point.
            controlPointType = PocketSVGControlPoint.PocketSVGControlPointInvalid;
            // Exactly two values: "M1 2 3 4" is logged and skipped, the pen stays where it was,
            // and no line segments are drawn from the extra pair.
            if (!token.doesValenceMatch(2))
                return;
            
            int index=0;
            bool relative = token.command == 'm';
            float x = token.parameter (index++)+ (relative ? (float)lastPoint.X : 0);
            float y = token.parameter (index) + (relative ? (float)lastPoint.Y : 0);
            lastPoint.X =(nfloat)x;
            lastPoint.Y =(nfloat)y;
            bezier.MoveTo (lastPoint);
        }
    
        void appendSVGLCommand(Token token)
        {
            controlPointType = PocketSVGControlPoint.PocketSVGControlPointInvalid;
            // Each case needs an exact value count (2 for L and l, 1 for H, h, V and v), so the
            // loop draws one segment and exits; a token with more values draws nothing, and
            // absolute L groups reach here already split by modifyVectorIfNeeded.
            for (int i=0; i<token.valence; i++) {
                float x=0,y=0;
                switch (token.command) {
                    case 'l':
                        x = (float)lastPoint.X;
                        y = (float)lastPoint.Y;
                        
                        if (!token.doesValenceMatch (2))
                            return;
                        
                        x += token.parameter (i++);
                        y += token.parameter (i++);
                        break;
                    case 'L':
                        if (!token.doesValenceMatch (2))
                            return;
                        
                        x += token.parameter (i++);
                        y += token.parameter (i++);
                        break;
                    case 'h':
                        x = (float)lastPoint.X;
                        
                        if (!token.doesValenceMatch (1))
                            return;
                        
                        x += token.parameter (i++);
                        y = (float)lastPoint.Y;
                        break;
                    case'H':
                        if (!token.doesValenceMatch (1))
                            return;
                        
                        x += token.parameter (i++);
                        y = (float)lastPoint.Y;
                        break;
                    case 'v':
                        y = (float)lastPoint.Y;
                        if (!token.doesValenceMatch (1))
                            return;
                        
                        y += token.parameter (i++);
                        x = (float)lastPoint.X;
                        break;
                    case 'V':
                        if (!token.doesValenceMatch (1))
                            return;
                        
                        y += token.parameter (i++);
                        x = (float)lastPoint.X;
                        break;
                    default:
                        Console.WriteLine("*** PocketSVG Error: Unrecognised L style command.");
                        return;
                }
                
                lastPoint.X=(nfloat)x;
                lastPoint.Y=(nfloat)y;
                bezier.LineTo (lastPoint);
            }
        }
    
        /// <summary>
        /// Converts each quadratic segment to a cubic for NSBezierPath. reflectControlPoint is read once,
        /// before the loop overwrites controlPointType, and tells T whether the previous segment
        /// was a quadratic.
        /// </summary>
        public void appendSVGQCommand(Token token)
        {
            int index=0;
            bool reflectControlPoint = (controlPointType == PocketSVGControlPoint.PocketSVGControlPointQ);
            while (index < token.valence)
            {
                float x=0,y=0,x2=0,y2=0;
                switch (token.command)
                {
                    case 't':
                        x = (float)lastPoint.X;
                        y = (float)lastPoint.Y;
                        if (!token.doesValenceMatch (2)) {
                            controlPointType = PocketSVGControlPoint.PocketSVGControlPointInvalid;
                            return;
                        }
                        x += token.parameter (index++);
                        y += token.parameter (index++);
                        // For T the control point is the previous one mirrored through the current
                        // point when the last segment was quadratic, as pen (4,4) and control
                        // (2,0) give (6,8); otherwise it is the current point itself, so the
                        // segment is straight.
                        x2 = reflectControlPoint ? (float)(lastPoint.X + (lastPoint.X - lastControlPoint.X)) : (float)lastPoint.X;
                        y2 = reflectControlPoint ? (float)(lastPoint.Y + (lastPoint.Y - lastControlPoint.Y)) : (float)lastPoint.Y;
                        break;
                    case 'T':
                        if (!token.doesValenceMatch (2)) {
                            controlPointType = PocketSVGControlPoint.PocketSVGControlPointInvalid;
                            return;
                        }
                        
                        x += token.parameter (index++);
                        y += token.parameter (index++);
                        x2 = reflectControlPoint ? (float)(lastPoint.X + (lastPoint.X - lastControlPoint.X)) : (float)lastPoint.X;
                        y2 = reflectControlPoint ? (float)(lastPoint.Y + (lastPoint.Y - lastControlPoint.Y)) : (float)lastPoint.Y;
                        break;
                    case 'q':
                        x = (float)lastPoint.X;
                        y = (float)lastPoint.Y;
                        x2 = x;
                        y2 = y;
                        if (!token.doesValenceMatch (4)) {
                            controlPointType = PocketSVGControlPoint.PocketSVGControlPointInvalid;
                            return;
                        }
                        x2 += token.parameter (index++);
                        y2 += token.parameter (index++);
                        x += token.parameter (index++);
                        y += token.parameter (index++);
                        break;
                    case 'Q':
                        if (!token.doesValenceMatch (4)) {
                            controlPointType = PocketSVGControlPoint.PocketSVGControlPointInvalid;
                            return;
                        }
                        x2 += token.parameter (index++);
                        y2 += token.parameter (index++);
                        x += token.parameter (index++);
                        y += token.parameter (index++);
                        break;
                }
                
                lastControlPoint.X=(nfloat)x2;
                lastControlPoint.Y=(nfloat)y2;
                controlPointType = PocketSVGControlPoint.PocketSVGControlPointQ;
                
                // Cubic control points sit two thirds of the way from each end toward the
                // quadratic control point: start (0,0), control (3,3), end (6,0) give (2,2) and
                // (4,2).
                float quadToCubicFactor=2.0f/3.0f;
                // The start point is copied before lastPoint becomes the end point, because the
                // first cubic control point is measured from the start.
                CGPoint lastPointCopy = lastPoint;
                lastPoint.X=(nfloat)x;
                lastPoint.Y=(nfloat)y;
                bezier.CurveTo (lastPoint,
                                              new CGPoint (lastPointCopy.X + (nfloat)quadToCubicFactor * (lastControlPoint.X - lastPointCopy.X),
                                                                                    lastPointCopy.Y + (nfloat)quadToCubicFactor * (lastControlPoint.Y - lastPointCopy.Y)),                                   
                                              new CGPoint (lastPoint.X + (nfloat)quadToCubicFactor * (lastControlPoint.X - lastPoint.X),
                                                                                    lastPoint.Y + (nfloat)quadToCubicFactor * (lastControlPoint.Y - lastPoint.Y)));
            }
        }
    
        void appendSVGCCommand(Token token)
        {
            // Exactly six values; a longer C must already be split, and any mismatch also ends the
            // reflection chain.
            if (!token.doesValenceMatch (6)) {
                controlPointType = PocketSVGControlPoint.PocketSVGControlPointInvalid;
                return;
            }
            
            int index = 0;
            // For c every point, control points included, is offset from the start point;
            // lastPoint is only updated after all six are computed.
            bool relative = (token.command == 'c');
            float x1 = token.parameter (index++) + (relative ? (float)lastPoint.X : 0);
            float y1 = token.parameter (index++) + (relative ? (float)lastPoint.Y : 0);
            float x2 = token.parameter (index++) + (relative ? (float)lastPoint.X : 0);
            float y2 = token.parameter (index++) +(relative ? (float)lastPoint.Y : 0);
            float x = token.parameter (index++) + (relative ? (float)lastPoint.X : 0);
            float y = token.parameter (index++) + (relative ? (float)lastPoint.Y : 0);
            lastPoint.X=(nfloat)x;
            lastPoint.Y=(nfloat)y;
            bezier.CurveTo (lastPoint, new CGPoint (x1, y1), new CGPoint (x2, y2));
            
            // The second control point is kept and the type set to S, so a following S or s
            // mirrors it.
            lastControlPoint.X=(nfloat)x2;
            lastControlPoint.Y=(nfloat)y2;
            controlPointType = PocketSVGControlPoint.PocketSVGControlPointS;
        }

        void appendSVGSCommand(Token token)
        {
            if (!token.doesValenceMatch (4)) {
                controlPointType = PocketSVGControlPoint.PocketSVGControlPointInvalid;
                return;
            }
            
            int index=0;
            bool relative = (token.command == 's');
            // Reflection applies only after C or S; after anything else the first control point is
            // the current point.
            bool reflectControlPoint = (controlPointType == PocketSVGControlPoint.PocketSVGControlPointS);
            float x2 = token.parameter (index++) + (relative ? (float)lastPoint.X : 0);
            float y2 = token.parameter (index++) + (relative ? (float)lastPoint.Y : 0);
            float x = token.parameter (index++) + (relative ? (float)lastPoint.X : 0);
            float y = token.parameter (index++) + (relative ? (float)lastPoint.Y : 0);
            
            // The mirror is taken through the current point: pen (10,10) and previous control
            // (8,6) give (12,14).
            float x1 = reflectControlPoint ? (float)(lastPoint.X + (lastPoint.X - lastControlPoint.X)) : (float)lastPoint.X;
            float y1 = reflectControlPoint ? (float)(lastPoint.Y + (lastPoint.Y - lastControlPoint.Y)) : (float)lastPoint.Y;
            lastPoint.X=(nfloat)x;
            lastPoint.Y=(nfloat)y;
            bezier.CurveTo (lastPoint, new CGPoint(x1, y1), new CGPoint (x2, y2));
            
            // Stores this segment's second control point so a chained S can mirror it in turn.
            lastControlPoint.X=(nfloat)x2;
            lastControlPoint.Y=(nfloat)y2;
            controlPointType = PocketSVGControlPoint.PocketSVGControlPointS;
        }
            
        #endregion

        #region Private constants

        const int maxPathComplexity = 1000;
        const int maxTokenLength = 64;

        #endregion

        #region Private representation

        /// <summary>
        /// Path built by generateBezierPath and drawn by GetNSImageForVector; each parse-and-draw
        /// cycle replaces it.
        /// </summary>
        NSBezierPath bezier;
        float pathScale=0.0f;
        /// <summary>
        /// Number of filled entries in the array parseData returns; 0 after any failed parse.
        /// </summary>
        int localTokensCount=0;
        
        /// <summary>
        /// Which kind of curve last set lastControlPoint: S after C or S, Q after Q or T; moves,
        /// lines and rejected curves set Invalid.
        /// </summary>
        enum PocketSVGControlPoint
        {
            PocketSVGControlPointInvalid,
            PocketSVGControlPointS,
            PocketSVGControlPointQ
        };
        
        PocketSVGControlPoint controlPointType;
        /// <summary>
        /// Current pen position; relative commands add their values to it.
        /// </summary>
        CGPoint lastPoint;
        CGPoint lastControlPoint;
        bool shouldFlipImage;
        /// <summary>
        /// Letters that start a token. A and a are included, though only the letters handled in
        /// generateBezierPath are drawn.
        /// </summary>
        NSCharacterSet commandSet = NSCharacterSet.FromString("FCcMmLlHhVvZzqQtTaAsS");
     /// <summary>
     /// Ends a number chunk: space, minus, comma and every command letter. '.' and e are absent, so
     /// decimals and exponents stay in one chunk.
     /// </summary>
     NSCharacterSet separatorSet = NSCharacterSet.FromString(" -, FCcMmLlHhVvZzqQtTaAsS");

        #endregion


    }
}
