/*
 * Holds process-wide static settings for the running product build and derives names, keys and
 * feature switches from two inputs: the selected program and the dongle edition. Assigning
 * CurrentProgram also rewrites DataLogicName and the product name, so reads made before that
 * assignment see the defaults. DongleEdition turns the stored edition into an effective one for
 * each program. The Enable flags compare that effective edition with the ordered EditionMode
 * values, and the demo state unlocks every tier. Every member is static, so all callers share one
 * copy of this state.
 */
using System;

namespace Lib
{
    public class Info
    {
        /// <summary>
        /// This starts out matching the default CurProgram below. The CurrentProgram setter
        /// overwrites it, but only for the programs that its switch lists.
        /// </summary>
        public static string DataLogicName = "Accounting";
        /// <summary>
        /// The numeric order matters because the Enable properties test editions with &gt;=. Backup
        /// and OpenDemo are below Demo, so they pass no tier check.
        /// </summary>
        public enum EditionMode
        {
            OpenDemo = -2,
            Backup = -1,
            Demo = 0,
            Simple = 1,
            Medium = 2,
            Professional = 3,
            Full = 4
        }
        public enum Programs
        {
            Accounting = 1,
            Duty = 2,
            Loan = 3,
            AccountingPro = 4,
            Peyk = 5,
            AccountingGold = 6,
            AccountingGoldEN = 7,
            AccountingEN = 8,
            GhaemContract = 9,
            LoanAnsar = 10,
            Resturant = 11
        }

        /// <summary>
        /// Assigning this field directly skips the setter, so ProductName stays null until
        /// CurrentProgram or CurProductName is assigned.
        /// </summary>
        private static Programs CurProgram = Programs.Accounting;
        public static Programs CurrentProgram
        {
            get { return CurProgram; }
            set
            {
                CurProgram = value;

                // GhaemContract and LoanAnsar have no case here, so selecting either one keeps the
                // names left by the previous program.
                switch (CurProgram)
                {
                    case Programs.Loan: DataLogicName = "Loan"; CurProductName = "Loan"; break;
                    case Programs.Accounting:
                    case Programs.AccountingEN: DataLogicName = "Accounting"; CurProductName = "Chaharbagh"; break;
                    case Programs.AccountingPro: DataLogicName = "AccountingPro"; CurProductName = "Avid"; break;
                    case Programs.Duty: DataLogicName = "Duty"; CurProductName = "Duty"; break;
                    case Programs.Peyk: DataLogicName = "Peyk"; CurProductName = "Peyk"; break;
                    case Programs.AccountingGold: DataLogicName = "AccountingGold"; CurProductName = "Simazar"; break;
                    case Programs.AccountingGoldEN: DataLogicName = "AccountingGoldEN"; CurProductName = "SimazarEN"; break;
                    case Programs.Resturant: DataLogicName = "Resturant"; CurProductName = "Resturant"; break;
                }
            }
        }

        public static string ProductName;
        public static string DongleVersion;
        /// <summary>
        /// This is an alias that reads and writes the same ProductName field.
        /// </summary>
        public static string CurProductName
        {
            get { return Info.ProductName; }
            set { Info.ProductName = value; }
        }
        /// <summary>
        /// This is a cache for CurrentProgramName. It is filled on the first read and can also be
        /// set from outside.
        /// </summary>
        static string cpm = "";
        public static string CurrentProgramName
        {
            get
            {
                // The name is computed only while the cache is empty, or when the program is
                // AccountingGoldEN. After that, a later change of program returns the old name.
                // For example, reading the name under Loan and then switching to Duty still gives
                // the Loan text.
                if (cpm == "" || Info.CurrentProgram == Info.Programs.AccountingGoldEN)
                {
                    // AccountingEN and LoanAnsar have no case here, so an empty cache stays empty
                    // for them.
                    switch (CurrentProgram)
                    {
                        case Programs.Loan:
                            cpm = "سامانه ثبت صندوق قرض‌الحسنه ";
                            break;
                        case Programs.Accounting:
                            cpm = "حسابداری چهارباغ";
                            break;
                        case Programs.AccountingPro:
                            cpm = "سامانه یکپارچه مالی-اداری آوید";
                            break;
                        case Programs.GhaemContract:
                            cpm = "سامانه ثبت قرارداد";
                            break;
                        case Programs.Duty:
                            cpm = "سامانه ثبت وجوهات شرعی";
                            break;
                        case Programs.Peyk:
                            cpm = "آژانس";
                            break;
                        case Programs.AccountingGold:
                            cpm = "نرم‌افزار حسابداری طلا سیمازر";
                            break;
                        case Programs.AccountingGoldEN:
                            cpm = "Simazar Gold Accounting Software";
                            break;
                        case Programs.Resturant:
                            cpm = "نرم‌افزار آنالیز سرآشپز";
                            break;
                    }
                }
                return cpm;
            }
            set { cpm = value; }
        }
        public static string CurrentProgramShortName
        {
            get
            {
                // This local hides the cached field and starts empty, so the switch runs on every
                // read and the result is never stored.
                string cpm = "";
                if (cpm == "")
                {
                    switch (CurrentProgram)
                    {
                        case Programs.Loan:
                            cpm = "قرض‌الحسنه جهارباغ";
                            break;
                        case Programs.Accounting:
                            cpm = "حسابداری چهارباغ";
                            break;
                        case Programs.AccountingPro:
                            cpm = "حسابداری آوید";
                            break;
                        case Programs.Duty:
                            cpm = "نرم‌افزار وجوهات";
                            break;
                        case Programs.Peyk:
                            cpm = "آژانس";
                            break;
                        case Programs.AccountingGold:
                            cpm = "حسابداری سیمازر";
                            break;
                        case Programs.AccountingGoldEN:
                            cpm = "Simazar Gold Accounting Software";
                            break;
                        case Programs.Resturant:
                            cpm = "نرم‌افزار سرآشپز";
                            break;
                        // Any program without its own case, such as AccountingEN or GhaemContract,
                        // falls back to the plain Accounting short name.
                        default:
                            cpm = "حسابداری چهارباغ";
                            break;
                    }
                }
                return cpm;
            }
        }

        public static string CurrentProgramKey
        {
            get
            {
                // This returns a two-letter code for the program, and English variants share the
                // code of their base program. Resturant and LoanAnsar fall through to the empty
                // string.
                switch (CurrentProgram)
                {
                    case Info.Programs.Loan:
                        return "LO";
                    case Info.Programs.Accounting:
                    case Info.Programs.AccountingEN:
                        return "AC";
                    case Info.Programs.AccountingPro:
                        return "AP";
                    case Info.Programs.GhaemContract:
                        return "GC";
                    case Info.Programs.Duty:
                        return "DU";
                    case Info.Programs.Peyk:
                        return "PY";
                    case Info.Programs.AccountingGold:
                    case Info.Programs.AccountingGoldEN:
                        return "AG";
                }
                return "";
            }
        }

        public static string TelForSupport
        {
            get
            {
                return "فروش و پشتیبانی: 09000000000-09000000001";
            }
        }

        /// <summary>
        /// This is the raw edition as stored. Callers that want the effective edition for the
        /// current program should read DongleEdition.
        /// </summary>
        public static EditionMode d;
        public static EditionMode DongleEdition
        {
            get
            {
                // Only a licensed edition (Simple or higher) is remapped. Demo, Backup and
                // OpenDemo come back unchanged. Accounting is the only program that passes the
                // stored tier through. The other programs get a fixed tier, so for example a
                // stored Simple under Duty reads as Medium.
                if (d > 0)
                    switch (CurrentProgram)
                    {
                        case Programs.Accounting:
                            return d;
                        case Programs.AccountingPro:
                            return Info.EditionMode.Full;
                        case Programs.AccountingGold:
                        case Programs.AccountingGoldEN:
                            return Info.EditionMode.Full;
                        case Programs.AccountingEN:
                            return Info.EditionMode.Full;
                        case Programs.Duty:
                            return Info.EditionMode.Medium;
                        case Programs.Loan:
                        case Programs.LoanAnsar:
                        case Programs.Resturant:
                            return Info.EditionMode.Medium;
                        default:
                            return Info.EditionMode.Simple;
                    }

                return d;
            }
            set { d = value; }
        }
        public static EditionMode RecentDongleEdition
        {
            get { return re; }
            set { re = value; }
        }
        /// <summary>
        /// Its default is Demo, so on its own it does not block EnableDemo.
        /// </summary>
        private static EditionMode re = EditionMode.Demo;
        /// <summary>
        /// OpenDemo has no case here and gets the same label as Demo.
        /// </summary>
        public static string DongleEditionFarsi(Info.EditionMode edition)
        {
            switch (edition)
            {
                case Info.EditionMode.Backup: return "نمایش فایل پشتیبان";
                case Info.EditionMode.Demo: return "نمایشی";
                case Info.EditionMode.Simple: return "ساده";
                case Info.EditionMode.Medium: return "فروشگاهی";
                case Info.EditionMode.Professional: return "تولیدی";
                case Info.EditionMode.Full: return "شرکتی";
            }
            return "نمایشی";
        }
        public static bool EnableDemo
        {
            get
            {
                // Both the effective edition and the recent one must be Demo. A negative edition
                // such as Backup is not treated as demo.
                return DongleEdition == Info.EditionMode.Demo && RecentDongleEdition == Info.EditionMode.Demo;
            }
        }
        public static bool EnableSingle
        {
            get
            {
                // Each tier check uses the enum's numeric value. For example, an effective Medium
                // passes this check and the Special check, but it fails the Professional and Full
                // checks.
                return DongleEdition >= Info.EditionMode.Simple || Info.EnableDemo;
            }
        }
        public static bool EnableSpecial
        {
            get
            {
                return DongleEdition >= Info.EditionMode.Medium || Info.EnableDemo;
            }
        }
        public static bool EnableProfessional
        {
            get
            {
                return DongleEdition >= Info.EditionMode.Professional || Info.EnableDemo;
            }
        }
        public static bool EnableFull
        {
            get
            {
                // Full is the highest value, so this equality behaves the same as >= Full.
                return DongleEdition == Info.EditionMode.Full || Info.EnableDemo;
            }
        }

        public static bool EnableMatterAndDepot
        {
            get
            {
                // This is true only for the five accounting variants, whatever their edition is.
                return Info.CurrentProgram == Info.Programs.Accounting || Info.CurrentProgram == Info.Programs.AccountingPro || Info.CurrentProgram == Info.Programs.AccountingGold || Info.CurrentProgram == Info.Programs.AccountingGoldEN || Info.CurrentProgram == Info.Programs.AccountingEN;
            }
        }
        public static string ExecFileName;

        public static string ApplicationName;
        public static string ApplicationName4Dongle;
        public static string DefaultDatabaseName;
        public static bool IsActivated = false;
        public static bool IsSingleStation = true;
        public static string DonglePort = "11111";
        public static string CPUCode = "";
        public static bool UseDongle = true;
        public static int HadDongle = 0;
        public static bool AutoAttach = true;

        public static string MDFFilePath;
        public static string LDFFilePath;
    }
}
