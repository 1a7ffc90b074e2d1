/*
 * Derives the device model name and its display package code from the part of a serial number
 * before the first hyphen.
 */
using System;

namespace Mirorel.TP200.Upgrader
{
    class Model
    {
        public string Name { get; private set; } 
        public string DisplayPackageCode { get; private set; }

        public static Model CreateModelFromSerialNo(string sno)
        {
            // A null or empty serial falls back to a TP200 serial, so the result is then the TP200
            // model.
            if (string.IsNullOrEmpty(sno))
                sno = "TP200-000000";
            
            // The serial is upper-cased first, so "tp200-123" matches TP200; a serial without a
            // hyphen is used whole.
            string[] arr = sno.ToUpper().Split('-');

            Model model = new Model();

            switch (arr[0])
            {
                case MODEL_TP200:
                    model.Name = MODEL_TP200;
                    model.DisplayPackageCode = "TP200_DISPLAY";
                    break;
                case MODEL_X300P:
                    model.Name = MODEL_X300P;
                    model.DisplayPackageCode = "X300P_DISPLAY";
                    break;
                // The short prefixes PRO2 and SUPER2 map to the longer X100 model names.
                case "PRO2":
                    model.Name = MODEL_X100PRO2;
                   model.DisplayPackageCode = "X100PRO2_DISPLAY";
                    break;
                case "SUPER2":
                    model.Name = MODEL_X100SUPER2;
                    model.DisplayPackageCode = "X100SUPER2_DISPLAY";
                    break;
                case MODEL_TP150:
                    model.Name = MODEL_TP150;
                    model.DisplayPackageCode = "TP150_DISPLAY";
                    break;
                default:
                    // Any other prefix becomes its own model: "ABC-1" gives Name "ABC" and package
                    // code "ABC_DISPLAY".
                    model.Name = arr[0];
                    model.DisplayPackageCode = arr[0] + "_DISPLAY";
                    break;
            }

            return model;
        }


        public const string MODEL_TP200 = "TP200";
        public const string MODEL_X300P = "X300P";
        public const string MODEL_X100PRO2 = "X100PRO2";
        public const string MODEL_X100SUPER2 = "X100SUPER2";
        public const string MODEL_TP150 = "TP150";
    }
}
