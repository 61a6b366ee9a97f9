// Stand-in for the factory's web API: the calls the app makes, each reply computed from the Factory state.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace ZenleRio.Server
{
    public static class Api
    {
        const string NotMember = "This number not register with SUGAR FACTORY";

        /// <summary>The server on http://127.0.0.1:5080 unless --urls says otherwise, with fresh state from data.json.</summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            if (builder.Configuration["urls"] == null)
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            builder.Services.AddSingleton(Factory.Load(Path.Combine(AppContext.BaseDirectory, "data.json")));
            var app = builder.Build();
            Map(app, app.Services.GetRequiredService<Factory>());
            return app;
        }

        static void Map(WebApplication app, Factory f)
        {
            void Get(string path, Func<Func<string, string>, object> reply) =>
                app.MapGet("/api/" + path, (HttpRequest r) => Answer(f, () => reply(name => r.Query[name].ToString())));

            Get("versioncheck/checkversion", q => Table(new { f.Version, f.ForceUpdate }));

            Get("Register/VerifyDevice", q => f.Phone(q("Devicexx"))?.Mobiles.FirstOrDefault() ?? "Unregister");
            Get("Register/VerifyPin", q => f.Phone(q("Devicexx"))?.Pin == q("Pinxx") ? "Valid" : "Invalid");
            Get("Register/CheckRegister", q => f.Member(q("Mobilexx")) == null ? NotMember
                : f.PhoneOf(q("Mobilexx")) != null ? "This number allready register with other device" : "Unregister");
            Get("Register/SendOPT", q =>
            {
                if (f.Member(q("Mobilexx")) == null)
                    return NotMember;
                f.SendOtp(q("Mobilexx"));
                return "OTP Send";
            });
            Get("Register/VerifyMobile", q => f.Member(q("VMobilexx")) == null ? NotMember
                : f.Phone(q("VDevicexx"))?.Mobiles.Contains(q("VMobilexx")) == true ? "OK" : "Not Allowed");
            Get("Register/VerifyOTP", q =>
            {
                if (!f.TakeOtp(q("Mobilexx"), q("OTPxx")))
                    return "Invalid OTP";
                f.Attach(q("Devicexx"), q("Mobilexx"));
                return "Register Sucessfuly";
            });
            app.MapPost("/api/Register/PostOTP", (HttpRequest r, JsonElement body) => Answer(f, () =>
            {
                string B(string name) => body.TryGetProperty(name, out var v) ? v.GetString() : null;
                if (!f.TakeOtp(B("mobile"), B("otpzz")))
                    return "Invalid OTP";
                var phone = r.Query["Entryxx"] == "1" ? f.Attach(B("deviceid"), B("mobile")) : f.Phone(B("deviceid"));
                if (phone == null)
                    return "Unregister";
                phone.Pin = B("pwdzz");
                return "Register Sucessfuly";
            }));

            Get("dmem/GetLanguage", q => f.Member(f.Phone(q("GMobilexx"))?.Mobiles.FirstOrDefault())?.Language ?? "Unregister");
            Get("DMem/GetAnamatOpCl", q => f.AnamatOpen ? "Open" : "This Option Not Open Now");
            Get("DMem/SetAnamat", q =>
            {
                if (!f.AnamatOpen)
                    return "This Option Not Open Now";
                var frcd = long.Parse(q("AFrcdxx"));
                var deposit = f.Deposits.FirstOrDefault(d => d.Frcd == frcd);
                if (deposit == null)
                    f.Deposits.Add(deposit = new Deposit { Frcd = frcd });
                deposit.Amount = long.Parse(q("Amountxx"));
                deposit.Rate = long.Parse(q("Ratexx"));
                return "Register Sucessfuly";
            });
            Get("DMem/GetAnamat", q =>
            {
                var deposit = f.Deposits.FirstOrDefault(d => d.Frcd == long.Parse(q("AFrcdxx"))) ?? new Deposit();
                return Table(new { deposit.Rate, deposit.Amount });
            });
            app.MapPost("/api/Sup/PostSup", (Enquiry enquiry) => Answer(f, () =>
            {
                f.Enquiries.Add(enquiry);
                return "Insert Sucessfuly";
            }));

            Get("Mem/GetMember", q => Table(f.MembersOn(q("Devicexx")).Select(m => new { frcd = m.Frcd, Vname = m.Village, frnm = m.Name }).ToArray()));
            Get("Mem/GetWeightReport", q =>
            {
                var slips = f.MembersOn(q("Devicexx")).SelectMany(m => f.SlipsOf(m.Frcd)).ToList();
                double Sum(Func<Slip, bool> which) => Math.Round(slips.Where(which).Sum(s => s.Nettwt), 3);
                return Table(new { Today = Sum(s => s.DaysAgo == 0), Uptodate = Sum(s => true), Yesterday = Sum(s => s.DaysAgo == 1), CropDay = f.SeasonStartDaysAgo + 1 });
            });
            Get("Mem/GetWeightbyBlock", q =>
            {
                double total = 0;
                return Table(f.SlipsOf(q("Bvicdxx"), int.Parse(q("Blockaxx"))).OrderByDescending(s => s.DaysAgo).Select(s => new
                {
                    s.Agslip, s.Agslipa, Date = DateTime.Today.AddDays(-s.DaysAgo), s.Nettwt, s.Crusing, s.Caentype,
                    Ctotal = total = Math.Round(total + s.Nettwt, 3)
                }).ToArray());
            });
            Get("Mem/GetBlockWeight", q => Table(f.Blocks.Where(b => b.Frcd == long.Parse(q("Frcdxx"))).Select(b =>
            {
                var slips = f.SlipsOf(b.Bvicd, b.Blocka).ToList();
                double Sum(Func<Slip, bool> which) => Math.Round(slips.Where(which).Sum(s => s.Nettwt), 3);
                double Type(string caentype) => Sum(s => s.Caentype == caentype);
                return new
                {
                    Block = b.BlockName, Weight = Sum(s => true), b.PName, Crusing = Sum(s => s.Crusing == "Crusing"), Biyaran = Sum(s => s.Crusing == "Biyaran"),
                    Sari = Type("Sari"), Bareli = Type("Bareli"), Prog = Type("Prog"), Chalu = Type("Chalu"), Rog = Type("Rog"), Vaheli = Type("Vaheli"),
                    Nos = slips.Count, b.Bvicd, b.Block1, b.Blocka, b.Rdate, b.Area, b.Canejat, b.Panidate, b.Kapnidate, b.Ropantype
                };
            }).ToArray()));
            Get("Mem/GetNewRopan", q => Table(f.Plantings.Where(p => p.Frcd == long.Parse(q("Frcdxx")))
                .Select(p => new { Block = p.BlockName, p.PName, p.Bvicd, p.Block1, p.Blocka, p.Rdate, p.Area, p.Canejat, p.Ropantype }).ToArray()));
        }

        static object Table(params object[] rows) => new { Table = rows };

        static IResult Answer(Factory f, Func<object> reply)
        {
            lock (f)
                return Results.Json(reply());
        }
    }
}
