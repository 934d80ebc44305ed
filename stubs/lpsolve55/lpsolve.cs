// Stand-in for the lp_solve 5.5 .NET wrapper (namespace lpsolve55, class lpsolve with static methods).
// Only the functions and enums the plug-ins call: each P/Invokes the same C function of Debian's native
// lp_solve (package lp-solve, /usr/lib/lp_solve/liblpsolve55.so, found through the Mono dllmap in
// lpsolve55.dll.config). The wrapper's API hands out int handles while the native lprec* is 64-bit,
// so the pointers stay in a handle table.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace lpsolve55
{
    public class lpsolve
    {
        public enum lpsolve_constr_types
        {
            LE = 1,
            GE = 2,
            EQ = 3,
        }

        public enum lpsolve_return
        {
            NOMEMORY = -2,
            NOTRUN = -1,
            OPTIMAL = 0,
            SUBOPTIMAL = 1,
            INFEASIBLE = 2,
            UNBOUNDED = 3,
            DEGENERATE = 4,
            NUMFAILURE = 5,
            USERABORT = 6,
            TIMEOUT = 7,
            PRESOLVED = 9,
            PROCFAIL = 10,
            PROCBREAK = 11,
            FEASFOUND = 12,
            NOFEASFOUND = 13,
        }

        private const string Lib = "lpsolve55";

        [DllImport(Lib, EntryPoint = "make_lp", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr native_make_lp(int rows, int columns);
        [DllImport(Lib, EntryPoint = "delete_lp", CallingConvention = CallingConvention.Cdecl)]
        private static extern void native_delete_lp(IntPtr lp);
        [DllImport(Lib, EntryPoint = "add_constraint", CallingConvention = CallingConvention.Cdecl)]
        private static extern byte native_add_constraint(IntPtr lp, double[] row, int constr_type, double rh);
        [DllImport(Lib, EntryPoint = "del_constraint", CallingConvention = CallingConvention.Cdecl)]
        private static extern byte native_del_constraint(IntPtr lp, int rownr);
        [DllImport(Lib, EntryPoint = "set_constr_type", CallingConvention = CallingConvention.Cdecl)]
        private static extern byte native_set_constr_type(IntPtr lp, int rownr, int con_type);
        [DllImport(Lib, EntryPoint = "get_constr_type", CallingConvention = CallingConvention.Cdecl)]
        private static extern int native_get_constr_type(IntPtr lp, int rownr);
        [DllImport(Lib, EntryPoint = "set_obj_fn", CallingConvention = CallingConvention.Cdecl)]
        private static extern byte native_set_obj_fn(IntPtr lp, double[] row);
        [DllImport(Lib, EntryPoint = "set_minim", CallingConvention = CallingConvention.Cdecl)]
        private static extern void native_set_minim(IntPtr lp);
        [DllImport(Lib, EntryPoint = "set_int", CallingConvention = CallingConvention.Cdecl)]
        private static extern byte native_set_int(IntPtr lp, int column, byte must_be_int);
        [DllImport(Lib, EntryPoint = "set_verbose", CallingConvention = CallingConvention.Cdecl)]
        private static extern void native_set_verbose(IntPtr lp, int verbose);
        [DllImport(Lib, EntryPoint = "solve", CallingConvention = CallingConvention.Cdecl)]
        private static extern int native_solve(IntPtr lp);
        [DllImport(Lib, EntryPoint = "get_variables", CallingConvention = CallingConvention.Cdecl)]
        private static extern byte native_get_variables(IntPtr lp, [Out] double[] var);

        private static readonly Dictionary<int, IntPtr> handles = new Dictionary<int, IntPtr>();
        private static int nextHandle = 1;

        private static IntPtr Ptr(int lp)
        {
            lock (handles)
            {
                IntPtr p;
                if (!handles.TryGetValue(lp, out p))
                    throw new ArgumentException("Unknown lp_solve handle " + lp);
                return p;
            }
        }

        /// <summary>The native library is bound by the dllmap; the path is not needed.</summary>
        public static bool Init(string path)
        {
            // Always returns true and loads nothing, so a missing native library only shows up as
            // a DllNotFoundException at the first solver call; the lp_solve .NET wrapper's Init
            // instead loads the library from the given path and returns false when it cannot.
            return true;
        }

        /// <summary>Returns a handle, 0 on failure. The verbosity starts at the documented default 1
        /// (CRITICAL): Debian's build starts at 4 (NORMAL) and would print its solver log on every solve.</summary>
        public static int make_lp(int rows, int columns)
        {
            IntPtr p = native_make_lp(rows, columns);
            if (p == IntPtr.Zero)
                return 0;
            native_set_verbose(p, 1);
            lock (handles)
            {
                int h = nextHandle++;
                handles.Add(h, p);
                return h;
            }
        }

        public static void delete_lp(int lp)
        {
            IntPtr p = Ptr(lp);
            lock (handles)
                handles.Remove(lp);
            native_delete_lp(p);
        }

        public static bool add_constraint(int lp, double[] row, lpsolve_constr_types constr_type, double rh)
        {
            return native_add_constraint(Ptr(lp), row, (int)constr_type, rh) != 0;
        }

        public static bool del_constraint(int lp, int del_row)
        {
            return native_del_constraint(Ptr(lp), del_row) != 0;
        }

        public static bool set_constr_type(int lp, int row, lpsolve_constr_types con_type)
        {
            return native_set_constr_type(Ptr(lp), row, (int)con_type) != 0;
        }

        public static lpsolve_constr_types get_constr_type(int lp, int row)
        {
            return (lpsolve_constr_types)native_get_constr_type(Ptr(lp), row);
        }

        public static bool set_obj_fn(int lp, double[] row)
        {
            return native_set_obj_fn(Ptr(lp), row) != 0;
        }

        public static void set_minim(int lp)
        {
            native_set_minim(Ptr(lp));
        }

        public static bool set_int(int lp, int column, bool must_be_int)
        {
            return native_set_int(Ptr(lp), column, (byte)(must_be_int ? 1 : 0)) != 0;
        }

        public static lpsolve_return solve(int lp)
        {
            return (lpsolve_return)native_solve(Ptr(lp));
        }

        /// <summary>Fills var[0..columns-1] with the values of the last solve.</summary>
        public static bool get_variables(int lp, double[] var)
        {
            return native_get_variables(Ptr(lp), var) != 0;
        }
    }
}
