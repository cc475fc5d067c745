using System;
using System.Linq;


namespace ZendeLia
    {
    /// <summary>
    /// Object that represents an FLP (Facility-Location-Parameter)
    /// </summary>
    public class FLP : IComparable
        {
        private string _facDir = "";
        private string _facName = "";
        private string _locName = "";
        private string _locDesc = "";
        private string _parName = "";
        private string _parDesc = "";
        private int    _decimal = 0;
        private string _units = "";
        /// <summary>
        /// Defaults span the full double range, so an FLP with no limits set imposes no bounds.
        /// </summary>
        private double _lowerLimit = Double.MinValue;
        private double _upperLimit = Double.MaxValue;
        private bool _hasFormula = false;
        private string _parsedFormula = "";
        private bool _isHourly = false;
        private bool _protected = false;


        public string FacDir        { get { return _facDir; } set { _facDir = value; } }
        public string FacName       { get { return _facName; } set { _facName = value; } }
        public string LocName       { get { return _locName; } set { _locName = value; } }
        public string LocDesc       { get { return _locDesc; } set { _locDesc = value; } }
        public string ParName       { get { return _parName; } set { _parName = value; } }
        public string ParDesc       { get { return _parDesc; } set { _parDesc = value; } }
        public int    Decimal       { get { return _decimal; } set { _decimal = value; } }
        public string Units         { get { return _units; } set { _units = value; } }
        public double LowerLimit    { get { return _lowerLimit; } set { _lowerLimit = value; } }
        public double UpperLimit    { get { return _upperLimit; } set { _upperLimit = value; } }
        public bool HasFormula      { get { return _hasFormula; } set { _hasFormula = value; } }
        public string ParsedFormula { get { return _parsedFormula; } set { _parsedFormula = value; } }
        public bool IsHourly        { get { return _isHourly; } set { _isHourly = value; } }
        public bool Protected       { get { return _protected; } set { _protected = value; } }



        
        /// <summary>
        /// Default Constructor
        /// </summary>
        public FLP()
            {
            }//FLP



        /// <summary>
        /// Copy properties from passed object
        /// </summary>
        /// <param name="flp">Object to copy from</param>
        public FLP(FLP flp)
            {
            // Strings are immutable, so sharing the references gives the copy fields independent
            // of later changes to the source; a null source throws.
            this._facDir = flp.FacDir;
            this._facName = flp.FacName;
            this._locName = flp.LocName;
            this._locDesc = flp.LocDesc;
            this._parName = flp.ParName;
            this._parDesc = flp.ParDesc;
            this._decimal = flp.Decimal;
            this._units = flp.Units;
            this._lowerLimit = flp.LowerLimit;
            this._upperLimit = flp.UpperLimit;
            this._hasFormula = flp.HasFormula;
            this._parsedFormula = flp.ParsedFormula;
            this._isHourly = flp.IsHourly;
            this._protected = flp.Protected;
            }//Copy Constructor



        /// <summary>
        /// Create an FLP from an FLP string
        /// </summary>
        /// <param name="FLPString">Entirely valid FLP string to create FLP from</param>
        public FLP(string FLPString)
            {
            // Null, blank or malformed input leaves every field at its default, so the result is
            // an incomplete FLP rather than an exception; check IsComplete() afterwards.
            if(!string.IsNullOrWhiteSpace(FLPString))
                {
                string[] split = FLPString.Split(':');
                // Exactly three non-blank segments are required; "A:B" or "A:B:C:D" are ignored
                // entirely, not partly filled.
                if(split.Length == 3 && 
                   !string.IsNullOrWhiteSpace(split[0]) && 
                   !string.IsNullOrWhiteSpace(split[1]) &&
                   !string.IsNullOrWhiteSpace(split[2]))
                    {
                    // A first segment counts as a folder only if it starts with "data_" (any case)
                    // and is exactly 8 characters long, e.g. "data_abc"; anything else, including
                    // "data_abcd", is taken as a facility name.
                    if(split[0].StartsWith("data_", StringComparison.OrdinalIgnoreCase) && split[0].Length == 8)
                        {
                        this._facDir = split[0];
                        }
                    else
                        {
                        this._facName = split[0];
                        }
                    this._locName = split[1];
                    this._parName = split[2];
                    }
                }
            }//FLPString Constructor



        /// <summary>
        /// Creates FLP using parameters to create the string
        /// </summary>
        /// <param name="FacNameOrDir">FacName or FacDir for this FLP</param>
        public FLP(string FacNameOrDir, string Location, string Parameter)
            {
            // Same folder test as the string constructor, but there are no null checks: a null
            // FacNameOrDir throws here, and a null Location or Parameter is stored as given.
            if(FacNameOrDir.StartsWith("data_", StringComparison.OrdinalIgnoreCase) && FacNameOrDir.Length == 8)
                {
                this._facDir = FacNameOrDir;
                }
            else
                {
                this._facName = FacNameOrDir;
                }
            this._locName = Location;
            this._parName = Parameter;
            }//Create from parameter constructor



        /// <summary>
        /// Override this for our purposes
        /// </summary>
        /// <returns>String representation of the FLP</returns>
        public override string ToString()
            {
            string flpString = "";
            // A facility name takes precedence over the folder when both are set; the folder is
            // upper-cased, so "data_abc" prints as "DATA_ABC".
            if(!string.IsNullOrWhiteSpace(this._facName))
                {
                flpString += this._facName;
                }
            else if(!string.IsNullOrWhiteSpace(this._facDir))
                {
                flpString += this._facDir.ToUpper();
                }
            if(!string.IsNullOrWhiteSpace(_locName))
                {
                // A colon is added only after existing text, so blank parts are dropped without
                // leaving empty segments: a location and parameter alone give "Loc:Par", not
                // ":Loc:Par".
                if(!string.IsNullOrWhiteSpace(flpString))
                    {
                    flpString += ":";
                    }
                flpString += _locName;
                }
            if(!string.IsNullOrWhiteSpace(_parName))
                {
                if(!string.IsNullOrWhiteSpace(flpString))
                    {
                    flpString += ":";
                    }
                flpString += _parName;
                }
            return flpString;
            }//ToString() Override


        /// <summary>
        /// Implements IComparable.CompareTo using ToString method on the FLP object
        /// </summary>
        /// <param name="obj">Object to check against</param>
        public int CompareTo(object obj)
            {
            if(obj is string)
                {
                // Comparison is by the formatted string under the current culture, so two FLPs
                // that format alike (for example the same name but different descriptions or
                // limits) compare as equal.
                return this.ToString().CompareTo(obj as string);
                }
            if(obj is FLP)
                {
                return this.ToString().CompareTo((obj as FLP).ToString());
                }
            // Any other object is compared through its ToString(); a null argument throws here.
            return this.ToString().CompareTo(obj.ToString());
            }//CompareTo


        /// <summary>
        /// Returns true if this FLP is complete; meaning it has the Facility (FacDir or FacName), Location, and Parameter
        /// </summary>
        /// <returns>True/False whether this FLP is "Complete"</returns>
        public bool IsComplete()
            {
            // Either the folder or the name is enough to identify the facility.
            return (!string.IsNullOrWhiteSpace(this._facDir) || !string.IsNullOrWhiteSpace(this._facName)) && 
                    !string.IsNullOrWhiteSpace(this._locName) && 
                    !string.IsNullOrWhiteSpace(this._parName);
            }//IsComplete()


        /// <summary>
        /// Returns true if FacDir is not blank
        /// </summary>
        public bool HasFacDir()
            {
            return !string.IsNullOrWhiteSpace(this._facDir);
            }


        /// <summary>
        /// Returns true if FacName is not blank
        /// </summary>
        public bool HasFacName()
            {
            return !string.IsNullOrWhiteSpace(this._facName);
            }
        }//FLP class
    }//NameSpace
