/*
 * Plain property classes with no logic that carry the rows the app works with. Most come in pairs:
 * a wrapper whose only property, Table, holds an array or list of row objects, and the row class
 * itself. Field types differ between similar rows, so conversions are needed when data moves
 * between them. Trkseg and Trkpt hold track points, and GPXItem keeps all of its fields as
 * strings.
 */
using System;
using System.Collections.Generic;

namespace ZenleRio.Models
{
    public class MemberList
    {
        /// <summary>
        /// An array, so a fixed set of rows; the List based wrappers below can grow after they are
        /// filled.
        /// </summary>
        public MItem[] Table { get; set; }
    }

    public class MItem
    {
        /// <summary>
        /// Held as a long here but as a string in MemItem.Frcd, so comparing the two needs a
        /// conversion.
        /// </summary>
        public long frcd { get; set; }
        public string Vname { get; set; }
        public string frnm { get; set; }
    }
    public class VersionTb
    {
        public VersionTab[] Table { get; set; }
    }

    public class VersionTab
    {
        /// <summary>
        /// A double, so versions compare by numeric value; ForceUpdate is left as text.
        /// </summary>
        public double Version { get; set; }
        public string ForceUpdate { get; set; }
    }

    public class JamaAmt
    {
        public Jama[] Table { get; set; }
    }

    public class Jama
    {
        public long Rate { get; set; }
        public long Amount { get; set; }
    }

    public class NewClient
    {
        public NeItem[] Table { get; set; }
    }

    public class NeItem
    {
        public string Name { get; set; }
        public string ComName { get; set; }
        public string Email { get; set; }
        public string Phoneno { get; set; }
        public string Product { get; set; }
        public string Remark { get; set; }
    }


    public class NewsTable
    {
        public List<NItem> Table { get; set; }
    }

    public class NItem
    {
        public int Id { get; set; }
        public string NewsString { get; set; }
        public string PathToFile { get; set; }
    }

    public class MemLog
    {
        public List<MemItem> Table { get; set; }
    }

    public class MemItem
    {
        public string Frcd { get; set; }

        public string Frnm { get; set; }

        public string Vname { get; set; }
    }


    public class PavatiWeight
    {
        public List<PItem> Table { get; set; }
    }

    public class PItem
    {
        public long Agslip { get; set; }
        public string Agslipa { get; set; }
        /// <summary>
        /// Typed as object, so it accepts a value of any type and callers must check the runtime
        /// type before using it.
        /// </summary>
        public object Date { get; set; }
        /// <summary>
        /// The weights and totals here are doubles, while Agslip is a whole number.
        /// </summary>
        public double Nettwt { get; set; }
        public string Crusing { get; set; }
        public string Caentype { get; set; }
        public double Ctotal { get; set; }
    }

    public class BlockWeight
    {
        public List<BItem> Table { get; set; }
    }

    public class BItem
    {
        public string Block { get; set; }
        public double Weight { get; set; }
        public double Crusing { get; set; }
        public double Biyaran { get; set; }
        public double Sari { get; set; }
        public double Bareli { get; set; }
        public double Prog { get; set; }

        public double Chalu { get; set; }
        public double Rog { get; set; }
        public double Vaheli { get; set; }

        /// <summary>
        /// The only whole-number count in the row; every measured amount is a double.
        /// </summary>
        public long Nos { get; set; }

        public string Bvicd { get; set; }

        public string Block1 { get; set; }
        public int Blocka { get; set; }
    }

    public class NRopan
    {
        public NewRopan[] Table { get; set; }
    }

    public class NewRopan
    {
        /// <summary>
        /// Block, Bvicd and Blocka are object here, whereas BItem and RBItem type them as string,
        /// string and int.
        /// </summary>
        public object Block { get; set; }
        public string PName { get; set; }
        public object Bvicd { get; set; }
        public string Block1 { get; set; }
        public object Blocka { get; set; }
        public string Rdate { get; set; }
        public double Area { get; set; }
        public string Canejat { get; set; }
        public string Ropantype { get; set; }
    }


    public class WeightReport
    {
        public WReport[] Table { get; set; }
    }

    public class WReport
    {
        public double Today { get; set; }
        public double Uptodate { get; set; }
        public double Yesterday { get; set; }
        public double CropDay { get; set; }
    }

    public class RBlockWeight
    {
        public RBItem[] Table { get; set; }
    }

    /// <summary>
    /// Carries every BItem field with the same types, plus PName and the date, area and type fields
    /// of NewRopan; the date fields are strings, not DateTime.
    /// </summary>
    public class RBItem
    {
        public string Block { get; set; }
        public double Weight { get; set; }
        public string PName { get; set; }
        public double Crusing { get; set; }
        public double Biyaran { get; set; }
        public double Sari { get; set; }
        public double Bareli { get; set; }
        public double Prog { get; set; }

        public double Chalu { get; set; }
        public double Rog { get; set; }
        public double Vaheli { get; set; }

        public long Nos { get; set; }

        public string Bvicd { get; set; }

        public string Block1 { get; set; }
        public int Blocka { get; set; }

        public string Rdate { get; set; }

        public double Area { get; set; }

        public string Canejat { get; set; }

        public string Panidate { get; set; }

        public string Kapnidate { get; set; }

        public string Ropantype { get; set; }

    }

    public class Trkseg
    {
        public List<Trkpt> Trkpt { get; set; }
    }

    public class Trkpt
    {
        /// <summary>
        /// Coordinates and elevation stay as strings and need parsing before any arithmetic; only
        /// Time is typed.
        /// </summary>
        public string Lat { get; set; }
        public string Lon { get; set; }

        public string Ele { get; set; }

        public DateTime Time { get; set; }
    }

    public class BlockGps
    {
        public GPXItem[] Table { get; set; }
    }

    public class GPXItem
    {
        /// <summary>
        /// All fields are strings, including position, speed and time, so numeric use needs parsing
        /// first.
        /// </summary>
        public string deviceid { get; set; }
        public string frcd { get; set; }
        public string blockno { get; set; }
        public string bvillage { get; set; }
        public string latitude { get; set; }
        public string longitude { get; set; }
        public string time { get; set; }
        public string course { get; set; }
        public string speed { get; set; }
        public string acc { get; set; }
    }
}
