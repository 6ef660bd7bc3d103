// The Firebird AIS database the tests use: the one 007's sql/create-database.sh makes (with users.sql beside this
// file). ETRZBY_FB_AISURL overrides the tenant's AIS URL (firebird://{machine}/{port}:{database path}).
using System;
using ETrzbyServer;

namespace ETrzbyFirebirdPersistor.Tests
{
    static class FirebirdServer
    {
        public const string AisType = "GALNOBEX";

        public static readonly string AisUrl =
            Environment.GetEnvironmentVariable("ETRZBY_FB_AISURL")
            ?? "firebird://127.0.0.1/3050:/var/lib/firebird/3.0/data/etrzby.fdb";

        /// <summary>An active AIS user (UZIVATEL.AKTIVNI = 'T') with a Firebird login.</summary>
        public const string User = "NOV", Password = "nov-pwd";

        /// <summary>An inactive AIS user whose Firebird login still works.</summary>
        public const string InactiveUser = "STA", InactivePassword = "sta-pwd";

        public static Tenant Tenant() => new Tenant(AisType, AisUrl);
    }
}
