/*
 * Lets the user drag the application's WebViewForm windows together by pressing the left mouse
 * button over any of them and moving the mouse. A nested helper installs a global low-level mouse
 * hook, reads the cursor position for each hooked message and forwards it to the delegates that
 * StartHook wires to the static handlers. Those handlers share static drag state: a press inside a
 * form records the start point and sets isDrag, each move shifts the forms by the change since the
 * last point, and button-up or loss of activation ends the drag. The right-button handlers only
 * return true.
 */
using System;
using System.Runtime.InteropServices;

namespace E_START_App_v4
{
    public class MouseEventHook
    {
        #region メンバ
        /// <summary>
        /// Last cursor position seen during a drag, in screen coordinates, and zero while no drag
        /// runs; OnMouseMove subtracts it from the new position to get how far to move the forms.
        /// </summary>
        static int offset_x = 0;
        static int offset_y = 0;
        /// <summary>
        /// Set by OnLButtonDown only when the press lands inside a form, and cleared on button-up
        /// and when no form is active.
        /// </summary>
        public static bool isDrag = false;
        /// <summary>
        /// OnMouseMove sets this once a drag moves the cursor by a nonzero amount.
        /// </summary>
        public static bool isMouseMessageHook = false;
        #endregion
        #region メソッド

        /// <summary>
        /// PtInRect counts points on the left and top edges as inside and points on the right and
        /// bottom edges as outside.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool PtInRect(ref RECT lpRect, MouseEventHookObject.POINT pt);

        /// <summary>
        /// Returns nonzero on success; isAppActive reads only dwWindowStatus from the filled
        /// structure.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int GetWindowInfo(IntPtr hwnd, out WINDOWINFO pwi);

        /// <summary>
        /// Returns the instance created at type initialization; every handler and state field is
        /// static, so the instance carries no state of its own.
        /// </summary>
        public static MouseEventHook GetInstance()
        {
            return _instance;
        }
        /// <summary>
        /// The delegates are assigned before HookMouseEvent because messages can arrive as soon as
        /// the hook is set. A second call throws from HookMouseEvent because the hook handle is
        /// already set.
        /// </summary>
        public static void StartHook()
        {
            hookobj.LButtonDown = new MouseEventHookObject.MouseEvent(MouseEventHook.OnLButtonDown);
            hookobj.LButtonUp = new MouseEventHookObject.MouseEvent(MouseEventHook.OnLButtonUp);
            hookobj.MouseMove = new MouseEventHookObject.MouseEvent(MouseEventHook.OnMouseMove);
            hookobj.RButtonDown = new MouseEventHookObject.MouseEvent(MouseEventHook.OnRButtonDown);
            hookobj.RButtonUp = new MouseEventHookObject.MouseEvent(MouseEventHook.OnRButtonUp);
            hookobj.HookMouseEvent();
        }

        /// <summary>
        /// True when the screen point lies in the desktop bounds of any registered form, checked in
        /// list order; with no forms it returns false. Example: a form at (100,100) whose bounds
        /// end at right 600 and bottom 195 contains (100,100) but not (600,150).
        /// </summary>
        public static bool isInWindow(int x, int y)
        {
            RECT r=new RECT();
            foreach (WebViewForm f in WebViewFormManager.forms)
            {
                r.left = f.DesktopLocation.X;
                r.top = f.DesktopLocation.Y;
                r.right = f.DesktopBounds.Right;
                r.bottom = f.DesktopBounds.Bottom;

                MouseEventHookObject.POINT p = new MouseEventHookObject.POINT();
                p.x = x;
                p.y = y;

                bool inRect = PtInRect(ref r,p);
                if (inRect)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True as soon as one form reports dwWindowStatus 1, which GetWindowInfo sets for an
        /// active window; a failed call for one form just moves on to the next.
        /// </summary>
        public static bool isAppActive()
        {
            foreach (WebViewForm f in WebViewFormManager.forms)
            {
                IntPtr hWnd = f.Handle;
                WINDOWINFO windowInfo = new WINDOWINFO();
                if (GetWindowInfo(hWnd, out windowInfo) != 0
                    && windowInfo.dwWindowStatus == 1)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool OnMouseMove(int x, int y)
        {

            // Ends any drag when no form is active, so moves made after the app loses activation
            // no longer shift the forms.
            if (!isAppActive())
            {
                isDrag = false;
            }

            if (!isDrag)
            {

                // Keeps the offsets at zero between drags; the real start point is written by
                // OnLButtonDown.
                offset_x = 0;
                offset_y = 0;

                return true;
            }
            else
            {
                // Delta since the last recorded point. Example: press at (300,40), then move to
                // (310,35): px=10 and py=-5, so each form moves 10 right and 5 up, and the offsets
                // become (310,35) for the next move.
                int px = x - offset_x;
                int py = y - offset_y;
                
                if(px != 0 || py != 0)
                {
                    isMouseMessageHook = true;
                }

                foreach(WebViewForm f in WebViewFormManager.forms)
                {
                    // The form whose name equals Updater.WebViewName stays in place; all other
                    // forms move by the same delta, so they keep their positions relative to each
                    // other.
                    if(f.name != Updater.WebViewName) {
                        f.SetDesktopLocation(f.DesktopLocation.X + px,
                            f.DesktopLocation.Y + py);
                    }
                }
                // Storing the new point makes the next delta relative to this move rather than to
                // the press point.
                offset_x = x;
                offset_y = y;

                return true;
            }
        }
        public static bool OnLButtonDown(int x, int y)
        {
            // State is reset first, so a press outside every form leaves no drag and no stale
            // offset from an earlier press.
            isDrag = false;
            offset_x = 0;
            offset_y = 0;
            if (isInWindow(x, y)) {
                offset_x = x;
                offset_y = y;
                isDrag = true;
            }
            // EventMouse discards the bool result of every handler, so it has no effect on message
            // delivery.
            return true;
        }

        public static bool OnLButtonUp(int x, int y)
        {
            // Releasing the button ends any drag, whether or not it started inside a form.
            offset_x = 0;
            offset_y = 0;
            isDrag = false;
            return true;
        }

        //マウスの右ボタンが押されたとき
        public static bool OnRButtonDown(int x, int y)
        {
            return true;
        }

        //マウスの右ボタンが離されたとき
        public static bool OnRButtonUp(int x, int y)
        {
            return true;
        }

        #endregion

        #region デストラクタ&コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MouseEventHook()
        {
        }

        #endregion

        #region フィールド
        /// <summary>
        /// インスタンス
        /// </summary>
        private static MouseEventHook _instance = new MouseEventHook();
        /// <summary>
        /// Static, so the hook object and the callback delegate it keeps in m_EventMouse stay
        /// referenced while the type is loaded, and native code can keep calling the delegate.
        /// </summary>
        private static MouseEventHookObject hookobj = new MouseEventHookObject();
        #endregion

        /// <summary>
        /// mouse操作処理クラス   
        /// 左クリック、右クリック
        /// </summary>
        private class MouseEventHookObject : IDisposable
        {
            /// <summary>
            /// Sequential layout matches the Win32 POINT, so it can be passed to PtInRect and
            /// embedded in HOOKSTRUCT.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public struct POINT { public int x; public int y; }

            /// <summary>
            /// イベント
            /// </summary>
            private event __MouseHookCallback m_EventMouse;

            /// <summary>
            /// フックハンドル
            /// </summary>
            private IntPtr m_Handle = IntPtr.Zero;

            /// <summary>
            /// Gives the handle of the running executable's module, which HookMouseEvent passes as
            /// hMod to SetWindowsHookEx.
            /// </summary>
            [DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "GetModuleHandle")]
            public static extern IntPtr GetModuleHandle(string name);

            /// <summary>
            /// メッセージを中継するメソッドを指定する
            /// </summary>
            [DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SetWindowsHookEx")]
            private static extern IntPtr SetWindowsHookEx(int idHook, __MouseHookCallback lpfn, IntPtr hMod, uint dwThreadId);

            /// <summary>
            /// 上の設定を白紙に戻す
            /// </summary>
            /// <param name="hhk">ハンドル</param>
            [DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "UnhookWindowsHookEx")]
            private static extern bool UnhookWindowsHookEx(IntPtr hhk);

            /// <summary>
            /// フックした内容を持つ
            /// </summary>
            /// <param name="hhk">ハンドル</param>
            /// <param name="nCode">条件</param>
            /// <param name="msg">メッセージ</param>
            [DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CallNextHookEx")]
            private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, uint msg, ref HOOKSTRUCT msllhookstruct);

            // 押下処理実行されるイベント
            public delegate bool MouseEvent(int x, int y);

            // デリゲートの型
            private delegate IntPtr __MouseHookCallback(int nCode, uint msg, ref HOOKSTRUCT msllhookstruct);

            // 構造体
            private struct HOOKSTRUCT
            {
                /// <summary>
                /// Field order follows the Win32 MSLLHOOKSTRUCT that a WH_MOUSE_LL hook receives;
                /// EventMouse does not read these fields.
                /// </summary>
                public POINT pt;            // カーソル位置
                public uint mouseData;      // ホイールの回転量　
                public uint flags;
                public uint time;           // タイムスタンプ
                public IntPtr dwExtraInfo;  // 追加情報
            }


            const uint WM_MOUSEMOVE = 0x0200;       //マウスが画面上で移動した
            const uint WM_LBUTTONDOWN = 0x0201;     //マウスの左ボタンが押された
            const uint WM_LBUTTONUP = 0x0202;       //マウスの左ボタンが離された
            const uint WM_RBUTTONDOWN = 0x0204;     //マウスの右ボタンが押された
            const uint WM_RBUTTONUP = 0x0205;       //マウスの右ボタンが離された

            // プロパティ
            public MouseEvent LButtonDown { get; set; }
            public MouseEvent LButtonUp { get; set; }
            public MouseEvent RButtonDown { get; set; }
            public MouseEvent RButtonUp { get; set; }
            public MouseEvent MouseMove { get; set; }


            /// <summary>
            /// イベント
            /// </summary>
            private IntPtr EventMouse(int nCode, uint msg, ref HOOKSTRUCT s)
            {
                //マウスのカーソル
                int x = System.Windows.Forms.Cursor.Position.X;
                // The position comes from Cursor.Position when the callback runs, not from s.pt.
                int y = System.Windows.Forms.Cursor.Position.Y;

                // A negative nCode skips dispatch, but the message is still handed to
                // CallNextHookEx below.
                if (nCode >= 0)
                {

                    //処理実行
                    switch (msg)
                    {

                        //マウスの左ボタンが押されたとき
                        case WM_LBUTTONDOWN:
                            // Null-conditional calls let a message with no assigned handler pass
                            // through silently; message types not listed in the switch are
                            // ignored.
                            LButtonDown?.Invoke(x, y);
                            break;
                        //マウスの左ボタンから離されたとき
                        case WM_LBUTTONUP:
                            LButtonUp?.Invoke(x, y);
                            break;
                        //マウスが移動したとき
                        case WM_MOUSEMOVE:
                            MouseMove?.Invoke(x, y);
                            break;
                        //マウスの右ボタンが押されたとき
                        case WM_RBUTTONDOWN:
                            RButtonDown?.Invoke(x, y);
                            break;
                        //マウスの右ボタンが離されたとき
                        case WM_RBUTTONUP:
                            RButtonUp?.Invoke(x, y);
                            break;
                    }
                }
                //フック元に送る
                return CallNextHookEx(m_Handle, nCode, msg, ref s);
            }

            /// <summary>
            /// マウスフックする
            /// </summary>
            public void HookMouseEvent()
            {

                // A nonzero handle means the hook is already installed, so a second install
                // throws.
                if (IntPtr.Zero != m_Handle)
                {
                    throw new Exception("既に開始しています");
                }
                //Moduleハンドルを取得する。
                IntPtr hmodule = GetModuleHandle(System.Diagnostics.Process
                                        .GetCurrentProcess().MainModule.ModuleName);

                //関数をデリゲートに割り当てる
                m_EventMouse = new __MouseHookCallback(EventMouse);
                //                                  WH_MOUSE_LL 0x0e
                m_Handle = SetWindowsHookEx(0x0e, m_EventMouse, hmodule, 0);

                // Zero from SetWindowsHookEx means the hook was not installed; throwing leaves
                // m_Handle zero, so a later call can try again.
                if (IntPtr.Zero == m_Handle)
                {
                    throw new Exception("初期化に失敗しました--StartMouseEvent");
                }
            }

            /// <summary>
            /// 終了時動作
            /// </summary>
            void IDisposable.Dispose()
            {
                // Unhooks only when a hook was installed.
                if (IntPtr.Zero != m_Handle)
                {
                    //上のSetWindowsHookでハンドルしたWINDOWハンドルを破棄する。
                    UnhookWindowsHookEx(m_Handle);
                }
            }
        }

        /// <summary>
        /// 長方形
        /// </summary>
        private struct RECT
        {
            /// <summary>
            /// Layout matches the Win32 RECT; isInWindow fills it from a form's desktop bounds, and
            /// WINDOWINFO embeds it.
            /// </summary>
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// Mirrors the Win32 WINDOWINFO structure; isAppActive uses only dwWindowStatus.
        /// </summary>
        struct WINDOWINFO
        {
            public uint cbSize;
            public RECT rcWindow;
            public RECT rcClient;
            public uint dwStyle;
            public uint dwExStyle;
            public uint dwWindowStatus;
            public uint cxWindowBorders;
            public uint cyWindowBorders;
            public ushort atomWindowType;
            public ushort wCreatorVersion;
        }
    }
}
