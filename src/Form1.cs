/*
 * Prints one test label through the native TSPL_SDK library when the form's button is clicked. The
 * tspl_dll class declares the native entry points, and its printer field holds the one handle that
 * every call takes. The handle is created from a model name, then the USB port is opened and the
 * printer status is read. Three status values stop the job with a message. Otherwise the label is
 * set up and filled with barcodes, QR codes, text and a bitmap, printed, and the port and handle
 * are released.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace TestTSPL
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Holds the native declarations. The methods are static and are called through the class
        /// name, so an instance serves only to carry the printer handle.
        /// </summary>
        public class tspl_dll
        {

            /// <summary>
            /// Opaque handle returned by PrinterCreatorS. The click handler treats IntPtr.Zero as a
            /// failed creation, and every other call takes this handle as its first argument.
            /// </summary>
            public IntPtr printer;

            [DllImport("TSPL_SDK")]
            public static extern Int32 FormatError(Int32 error_no, Int32 langid, Byte[] buf, Int32 pos, Int32 bufSize);
            /// <summary>
            /// PrinterCreator returns the handle through its ref argument together with an Int32
            /// result, while PrinterCreatorS below returns the handle itself; the click handler
            /// uses only PrinterCreatorS.
            /// </summary>
            [DllImport("TSPL_SDK")]
            //printer  model
            public static extern Int32 PrinterCreator(ref IntPtr printer, string model);
            //printer  model
            [DllImport("TSPL_SDK")]
            public static extern IntPtr PrinterCreatorS(string model);

            [DllImport("TSPL_SDK")]
            //printer portSetting
            public static extern Int32 PortOpen(IntPtr printer, string portSetting);

            [DllImport("TSPL_SDK")]
            //printer
            public static extern Int32 PortClose(IntPtr printer);

            [DllImport("TSPL_SDK")]
            //printer
            public static extern Int32 PrinterDestroy(IntPtr printer);
            /// <summary>
            /// The buffers are plain byte arrays with explicit counts, and readedNum is written
            /// back through ref.
            /// </summary>
            [DllImport("TSPL_SDK")]
            //     printer writeData writenum readData readNum readedNum(int &)
            public static extern Int32 DirectIO(IntPtr printer,Byte[] writeData,Int32 writenum,Byte[] readData,Int32 readNum,ref Int32 readedNum);


            [DllImport("TSPL_SDK")]
            //printer
            public static extern Int32 TSPL_SelfTest(IntPtr printer);

            [DllImport("TSPL_SDK")]
            //printer xPos yPos mode fileName
            public static extern Int32 TSPL_BitMap(IntPtr printer, Int32 xPos, Int32 yPos, Int32 mode, string fileName);

            [DllImport("TSPL_SDK")]
              //printer labelWidth labelHeight speed density type gap offset
            public static extern Int32 TSPL_Setup(IntPtr printer, Int32 labelWidth, Int32 labelHeight, Int32 speed, Int32 density, Int32 type, Int32 gap, Int32 offset);

            [DllImport("TSPL_SDK")]
            //printer
            public static extern Int32 TSPL_ClearBuffer(IntPtr printer);


            [DllImport("TSPL_SDK")]
            //printer  xPos      yPos  codeType height readable rotation narrow wide data
            public static extern Int32 TSPL_BarCode(IntPtr printer, Int32 xPos, Int32 yPos, Int32 codeType, Int32 height, Int32 readable, Int32 rotation, Int32 narrow, Int32 wide, string data);

            [DllImport("TSPL_SDK")]
            //printer  xPos      yPos  eccLevel  width  mode	rotation  model  mask  data
            public static extern Int32 TSPL_QrCode(IntPtr printer, Int32 xPos, Int32 yPos, Int32 eccLevel, Int32 width, Int32 mode, Int32 rotation, Int32 model, Int32 mask, string data);
            /// <summary>
            /// Takes raw bytes rather than a string, so the caller chooses the text encoding;
            /// button1_Click passes GBK-encoded bytes.
            /// </summary>
            [DllImport("TSPL_SDK")]
            //printer  xPos yPos font  rotation xMultiplication yMultiplication
            public static extern Int32 TSPL_Text(IntPtr printer, Int32 xPos, Int32 yPos, Int32 font, Int32 rotation, Int32 xMultiplication, Int32 yMultiplication, Byte[] data);

            [DllImport("TSPL_SDK")]
            //printer
            public static extern Int32 TSPL_FormFeed(IntPtr printer);


            [DllImport("TSPL_SDK")]
            //printer x_start   y_start    x_end   y_end
            public static extern Int32 TSPL_Box(IntPtr printer, Int32 x_start, Int32 y_start, Int32 x_end, Int32 y_end, Int32 thinckness);

            [DllImport("TSPL_SDK")]
            //printer on
            public static extern Int32 TSPL_SetTear(IntPtr printer, Int32 on);
            [DllImport("TSPL_SDK")]
            //printer
            public static extern Int32 TSPL_SetRibbon(IntPtr printer, Int32 ribbon);
            [DllImport("TSPL_SDK")]
            //printer
            public static extern Int32 TSPL_Offset(IntPtr printer, Int32 distance);
            [DllImport("TSPL_SDK")]
            //printer direction
            public static extern Int32 TSPL_Direction(IntPtr printer, Int32 direction);
            [DllImport("TSPL_SDK")]
            //printer len  xPos  yPos
            public static extern Int32 TSPL_Feed(IntPtr printer, Int32 len, Int32 xPos, Int32 yPos);
            [DllImport("TSPL_SDK")]
            //printer
            public static extern Int32 TSPL_Home(IntPtr printer);

            [DllImport("TSPL_SDK")]
            //printer  num  copies
            public static extern Int32 TSPL_Print(IntPtr printer, Int32 num, Int32 copies);

            /// <summary>
            /// The status code comes back through ref; button1_Click compares it with 4, 0x41 and
            /// 0x45.
            /// </summary>
            [DllImport("TSPL_SDK")]
            //printer status
            public static extern Int32 TSPL_GetPrinterStatus(IntPtr printer, ref Int32 status);

            [DllImport("TSPL_SDK")]
            public static extern Int32 TSPL_SetCodePage(IntPtr printer, Int32 codepage);            
            
        }

        /// <summary>
        /// Builds the designer controls, which also attaches button1_Click to the button's Click
        /// event.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, EventArgs e)
        {

            tspl_dll sdk = new tspl_dll();

            // When the handle is zero, the handler shows " error model name" and has nothing to
            // release.
            sdk.printer = tspl_dll.PrinterCreatorS("R42");
            if (sdk.printer != IntPtr.Zero)
            {
                // A result of 0 is taken as success. If the port fails to open, only
                // PrinterDestroy runs, because no port was opened.
                if (0 == tspl_dll.PortOpen(sdk.printer, "USB"))
                {
                    int status = 0;
                    // The return value is not examined. Because status starts at 0, a call that
                    // writes nothing matches none of the branches below, and printing goes ahead.
                    tspl_dll.TSPL_GetPrinterStatus(sdk.printer, ref status);
                    // Each stopping branch closes the port and then destroys the handle, in the
                    // same order as the end of the normal path, before returning.
                    if (4 == status)
                    {
                       MessageBox.Show("out of paper", "TestTSPL", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                       tspl_dll.PortClose(sdk.printer);
                       tspl_dll.PrinterDestroy(sdk.printer);
                       return;

                    }
                    else if (0X41 == status)
                    {
                        MessageBox.Show("cover opened","TestTSPL", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                        tspl_dll.PortClose(sdk.printer);
                        tspl_dll.PrinterDestroy(sdk.printer);
                        return;
                    }
                    else if (0X45 == status)
                    {
                        MessageBox.Show("cover opened in Printing", "TestTSPL", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                        tspl_dll.PortClose(sdk.printer);
                        tspl_dll.PrinterDestroy(sdk.printer);
                        return;
                    }


                    // Clearing first ensures that the label built below starts from an empty
                    // buffer.
                    tspl_dll.TSPL_ClearBuffer(sdk.printer);

                    // Following the declaration's parameter order: labelWidth 80, labelHeight 60,
                    // speed 2, density 6, type 1, gap 1, offset 0.
                    tspl_dll.TSPL_Setup(sdk.printer, 80, 60, 2, 6, 1, 1, 0);



                    // Five barcodes are stacked at x 8 and y 0, 80, 160, 240 and 300. They share
                    // height 50, readable 1, rotation 0 and narrow and wide 2, and differ only in
                    // codeType and data.
                    tspl_dll.TSPL_BarCode(sdk.printer, 8, 0, 0, 50, 1, 0, 2, 2, "128");
                    tspl_dll.TSPL_BarCode(sdk.printer, 8, 80, 8, 50, 1, 0, 2, 2, "01234567890238");
                    tspl_dll.TSPL_BarCode(sdk.printer, 8, 160, 9, 50, 1, 0, 2, 2, "012345678902");
                    tspl_dll.TSPL_BarCode(sdk.printer, 8, 240, 17, 50, 1, 0, 2, 2, "01234567811");
                    tspl_dll.TSPL_BarCode(sdk.printer, 8, 300, 20, 50, 1, 0, 2, 2, "012345");

                    // Two QR codes sit side by side at y 330, one at x 8 and one at x 120. The
                    // escaped quotes become part of the encoded data.
                    tspl_dll.TSPL_QrCode(sdk.printer, 8, 330, 3, 3, 0, 0, 0, 7, "\"1000000001\"");
                    tspl_dll.TSPL_QrCode(sdk.printer, 120, 330, 3, 3, 0, 0, 0, 7, "\"11111111\"");

                   
                    // GBK turns each Chinese character into two bytes and each ASCII character
                    // into one, and TSPL_Text receives these bytes unchanged.
                    byte[] textBytes = Encoding.GetEncoding("GBK").GetBytes("中国  NO.1");
                    tspl_dll.TSPL_Text(sdk.printer, 200, 200, 9, 0, 1, 1, textBytes);

                    // The relative file name is passed to the native call as it is.
                    tspl_dll.TSPL_BitMap(sdk.printer, 240, 160, 0, "0.bmp");


                    // num 1 and copies 1 send the buffered label once.
                    tspl_dll.TSPL_Print(sdk.printer, 1, 1);

                    // Releases resources in the reverse order they were acquired: the port first,
                    // then the handle.
                    tspl_dll.PortClose(sdk.printer);
                    tspl_dll.PrinterDestroy(sdk.printer);
                }
                else
                {
                   // The handle was created but the port never opened, so only the handle is
                   // destroyed.
                   MessageBox.Show("open port error", "TestTSPL", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                   tspl_dll.PrinterDestroy(sdk.printer);
                       
                }
            }
            else
            {
                 MessageBox.Show(" error model name", "TestTSPL", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            }

        }

    }
}
