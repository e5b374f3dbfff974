/*
 * Detects once which operating system the process runs on and exposes it as a flag set, and in
 * namespace ml supplies pu, whose parameterless methods each return the text of their own name.
 */
namespace MinoVel
{
    /// <summary>
    /// Flags with one distinct bit per value, so DetectPlatform can OR every matching platform into
    /// one value and callers can test a platform with HasFlag or a bitwise AND.
    /// </summary>
    [System.Flags]
    internal enum RuntimePlatform
    {
        Windows = 1,
        Linux = 2,
        OSX = 4,
        FreeBSD = 8,
    }

    internal static class RuntimePlatformUtil
    {
        /// <summary>
        /// Returns the value cached in the static field, so RuntimeInformation is queried only once
        /// per process rather than on each read.
        /// </summary>
        public static RuntimePlatform Current
        {
            get
            {
                return current;
            }
        }
        private static RuntimePlatform DetectPlatform()
        {
            // Each IsOSPlatform check is independent and adds its bit when true; if none of the
            // four match, the result is 0, which has no named member, so a caller comparing
            // against a single member would see no match.
            int flags = 0;

            if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
            {
                flags |= (int)RuntimePlatform.Windows;
            }
            if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux))
            {
                flags |= (int)RuntimePlatform.Linux;
            }
            if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.OSX))
            {
                flags |= (int)RuntimePlatform.OSX;
            }
            if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.FreeBSD))
            {
                flags |= (int)RuntimePlatform.FreeBSD;
            }
            return (RuntimePlatform)flags;
        }

        /// <summary>
        /// Set by the static field initializer when the type is first initialized, before Current
        /// can return it; readonly keeps the detected value fixed for the process.
        /// </summary>
        private static readonly RuntimePlatform current = DetectPlatform();
    }
}

namespace ml
{
    /// <summary>
    /// Stand-in for the hidden-string table: the real table, which holds the library's own texts
    /// in a form hidden from readers, is not part of this code. Each lookup returns its own key,
    /// the way ResourceUtil's lookups fall back to the key, so XML names, ids and printed texts
    /// show as those keys.
    /// </summary>
    internal static class pu
    {
        public static string @do() => nameof(@do);
        /// <summary>
        /// Each method returns exactly its identifier, e.g. A() returns "A" and BP() returns "BP";
        /// names are case-sensitive, so C() and c() return different strings.
        /// </summary>
        public static string A() => nameof(A);
        public static string B() => nameof(B);
        public static string BP() => nameof(BP);
        public static string C() => nameof(C);
        public static string Ck() => nameof(Ck);
        public static string Cl() => nameof(Cl);
        public static string Cm() => nameof(Cm);
        public static string Cn() => nameof(Cn);
        public static string Co() => nameof(Co);
        public static string Cp() => nameof(Cp);
        public static string Cq() => nameof(Cq);
        public static string D() => nameof(D);
        public static string DA() => nameof(DA);
        public static string DB() => nameof(DB);
        public static string DE() => nameof(DE);
        public static string DF() => nameof(DF);
        public static string DG() => nameof(DG);
        public static string Da() => nameof(Da);
        public static string Dd() => nameof(Dd);
        public static string Df() => nameof(Df);
        public static string Dg() => nameof(Dg);
        public static string E() => nameof(E);
        public static string F() => nameof(F);
        public static string G() => nameof(G);
        public static string H() => nameof(H);
        public static string I() => nameof(I);
        public static string J() => nameof(J);
        public static string K() => nameof(K);
        public static string L() => nameof(L);
        public static string M() => nameof(M);
        public static string N() => nameof(N);
        public static string O() => nameof(O);
        public static string P() => nameof(P);
        public static string Q() => nameof(Q);
        public static string X() => nameof(X);
        public static string Y() => nameof(Y);
        /// <summary>
        /// Each result is a compile-time constant literal, so two calls to the same method return
        /// the same interned string instance, and aD() returns "aD" just as its upper-case
        /// neighbours do.
        /// </summary>
        public static string a() => nameof(a);
        public static string aD() => nameof(aD);
        public static string aP() => nameof(aP);
        public static string b() => nameof(b);
        public static string bg() => nameof(bg);
        public static string bl() => nameof(bl);
        public static string c() => nameof(c);
        public static string cT() => nameof(cT);
        public static string cU() => nameof(cU);
        public static string cV() => nameof(cV);
        public static string cW() => nameof(cW);
        public static string cX() => nameof(cX);
        public static string cY() => nameof(cY);
        public static string cZ() => nameof(cZ);
        public static string cs() => nameof(cs);
        public static string ct() => nameof(ct);
        public static string cu() => nameof(cu);
        public static string cv() => nameof(cv);
        public static string cw() => nameof(cw);
        public static string cx() => nameof(cx);
        public static string cy() => nameof(cy);
        public static string cz() => nameof(cz);
        public static string d() => nameof(d);
        public static string dM() => nameof(dM);
        public static string dN() => nameof(dN);
        public static string dO() => nameof(dO);
        public static string dP() => nameof(dP);
        public static string dm() => nameof(dm);
        public static string dn() => nameof(dn);
        public static string dp() => nameof(dp);
        public static string e() => nameof(e);
        public static string f() => nameof(f);
        public static string g() => nameof(g);
        public static string h() => nameof(h);
        public static string i() => nameof(i);
        public static string j() => nameof(j);
        public static string k() => nameof(k);
        public static string l() => nameof(l);
        public static string m() => nameof(m);
        public static string n() => nameof(n);
        public static string o() => nameof(o);
        public static string p() => nameof(p);
        public static string q() => nameof(q);
        public static string x() => nameof(x);
        /// <summary>
        /// y() returns "y"; adding a method here needs no other change, as nameof keeps the
        /// returned text tied to the method's own identifier, and renaming a method changes its
        /// returned text too.
        /// </summary>
        public static string y() => nameof(y);
    }
}
