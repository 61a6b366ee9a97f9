// Stand-in for the factory's web API: its state (members, phones, OTPs, blocks, slips, plantings, deposits,
// enquiries), loaded from the seed file and changed by the app's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ZenleRio.Server
{
    public class Member { public long Frcd { get; set; } public string Name { get; set; } public string Village { get; set; } public string Mobile { get; set; } public string Language { get; set; } }
    public class Phone { public string DeviceId { get; set; } public List<string> Mobiles { get; set; } = new List<string>(); public string Pin { get; set; } }
    public class Block { public long Frcd { get; set; } public string Bvicd { get; set; } public int Blocka { get; set; } public string Block1 { get; set; } public string PName { get; set; } public double Area { get; set; } public string Canejat { get; set; } public string Ropantype { get; set; } public string Rdate { get; set; } public string Panidate { get; set; } public string Kapnidate { get; set; } [JsonPropertyName("Block")] public string BlockName { get; set; } }
    public class Slip { public string Bvicd { get; set; } public int Blocka { get; set; } public long Agslip { get; set; } public string Agslipa { get; set; } public int DaysAgo { get; set; } public double Nettwt { get; set; } public string Crusing { get; set; } public string Caentype { get; set; } }
    public class Deposit { public long Frcd { get; set; } public long Rate { get; set; } public long Amount { get; set; } }
    public class Enquiry { public string Name { get; set; } public string ComName { get; set; } public string Email { get; set; } public string Phoneno { get; set; } public string Product { get; set; } public string Remark { get; set; } }

    public class Factory
    {
        public double Version { get; set; }
        public string ForceUpdate { get; set; }
        public int SeasonStartDaysAgo { get; set; }
        public bool AnamatOpen { get; set; }
        public List<Member> Members { get; set; }
        public List<Phone> Phones { get; set; }
        public List<Block> Blocks { get; set; }
        public List<Slip> Slips { get; set; }
        public List<Block> Plantings { get; set; }
        public List<Deposit> Deposits { get; set; }
        public List<Enquiry> Enquiries { get; set; }

        /// <summary>The OTP last sent to each mobile, until it is used.</summary>
        public Dictionary<string, string> Otps { get; } = new Dictionary<string, string>();

        public static Factory Load(string path)
        {
            return JsonSerializer.Deserialize<Factory>(File.ReadAllText(path));
        }

        public Member Member(string mobile) => Members.FirstOrDefault(m => m.Mobile == mobile);
        public Phone Phone(string deviceId) => Phones.FirstOrDefault(p => p.DeviceId == deviceId);
        public Phone PhoneOf(string mobile) => Phones.FirstOrDefault(p => p.Mobiles.Contains(mobile));

        public IEnumerable<Member> MembersOn(string deviceId) =>
            Members.Where(m => Phone(deviceId)?.Mobiles.Contains(m.Mobile) == true);

        public IEnumerable<Slip> SlipsOf(long frcd) =>
            Blocks.Where(b => b.Frcd == frcd).SelectMany(b => SlipsOf(b.Bvicd, b.Blocka));

        public IEnumerable<Slip> SlipsOf(string bvicd, int blocka) =>
            Slips.Where(s => s.Bvicd == bvicd && s.Blocka == blocka);

        public void SendOtp(string mobile)
        {
            var otp = RandomNumberGenerator.GetInt32(0, 100000).ToString("00000");
            Otps[mobile] = otp;
            Console.WriteLine($"SMS to {mobile}: {otp}");
        }

        /// <summary>True when the OTP is the one last sent to the mobile; it is used up then.</summary>
        public bool TakeOtp(string mobile, string otp)
        {
            if (mobile == null || !Otps.TryGetValue(mobile, out var sent) || sent != otp)
                return false;
            Otps.Remove(mobile);
            return true;
        }

        /// <summary>Moves the mobile onto the phone, taking it off any other phone.</summary>
        public Phone Attach(string deviceId, string mobile)
        {
            foreach (var other in Phones)
                other.Mobiles.Remove(mobile);
            var phone = Phone(deviceId);
            if (phone == null)
                Phones.Add(phone = new Phone { DeviceId = deviceId });
            phone.Mobiles.Add(mobile);
            return phone;
        }
    }
}
