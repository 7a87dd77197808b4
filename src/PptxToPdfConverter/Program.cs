/*
 * Converts a PowerPoint presentation to PDF by driving PowerPoint through COM automation from the
 * command line. Main takes the input path, the output path and an optional password, then calls
 * Convert. Convert starts PowerPoint and opens the file, using a protected view window when a
 * password is given and Presentations.Open otherwise. It saves the file as PDF and quits
 * PowerPoint. Log appends timestamped lines to a daily file and ignores its own errors.
 */
using System;
using Microsoft.Office.Interop.PowerPoint;
using PP = Microsoft.Office.Interop.PowerPoint;
using Office = Microsoft.Office.Core;
using O = Microsoft.Office.Interop;
using System.IO;

/* 참고사항 : 암호화된 문서 변환시 Microsoft.Office.Core 네임스페이스 사용 방법:
  - [참조추가] > [참조관리자] > [COM] > [Microsoft Office 16.0 Object Library] 추가 */

namespace PptxToPdfConverter
{
    class Program
    {
        static void Main(string[] args)
        {
            string argstr = "";
            string INPPTX = @"D:\Test\Test.pptx";
            string OUTPDF = @"D:\Test\Test.pdf";
            string PASSWD = @"";

            // Three arguments are input, output and password. Two arguments leave PASSWD empty,
            // which sends Convert down the branch with no password. Any other count only prints
            // the usage text.
            if (args.Length == 3)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    Console.WriteLine("Arg[{0}] = [{1}]", i, args[i]);
                    argstr = argstr + args[i] + " ";
                }

                INPPTX = args[0];
                OUTPDF = args[1];
                PASSWD = args[2];

                Convert(INPPTX, OUTPDF, PASSWD);
            }
            else if (args.Length == 2)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    Console.WriteLine("Arg[{0}] = [{1}]", i, args[i]);
                    argstr = argstr + args[i] + " ";
                }

                INPPTX = args[0];
                OUTPDF = args[1];

                // Only the two-argument branch logs the start of a conversion.
                Log("소스파일: " + args[0] + ", 출력파일: " + args[1] + " 변환시작");
                Convert(INPPTX, OUTPDF, PASSWD);
            }
            else
            {
                Console.WriteLine("매개변수가 부족합니다. Pptx2PdfConverter pptx경로 pdf경로");
            }
        }

        // 파워포인트파일(.pptx) 의 PDF 파일(.pdf) 변환
        // 인자 :  INPUT 소스위치("C:\test.pptx")
        //         OUTPUT 출력위치("D:\test.pdf")
        //         PASSWD 암호문서 비밀번호
        // 반환 : 없음
        // 사용방법: - [참조추가] > [참조관리자] > [COM] > [Microsoft Office 16.0 Object Library] 추가
        public static void Convert(string input, string output, string passwd)
        {
            // The same PowerPoint instance serves both branches and is shut down by app.Quit at
            // the end.
            Microsoft.Office.Interop.PowerPoint.Application app = new Microsoft.Office.Interop.PowerPoint.Application();

            // Turns off PowerPoint dialogs so the automated run is not blocked waiting on a
            // prompt.
            app.DisplayAlerts = PpAlertLevel.ppAlertsNone;

            // An empty password selects the plain open path. Any other value is passed to the
            // protected view open.
            if (passwd != "")
            {
                try
                {
                    Microsoft.Office.Interop.PowerPoint.ProtectedViewWindow protectedViewWindow = app.ProtectedViewWindows.Open(input, passwd, Microsoft.Office.Core.MsoTriState.msoFalse);
                    Log(input + " 암호화파일 읽기 성공");
                    protectedViewWindow.WindowState = PpWindowState.ppWindowMinimized;
                    // Edit turns the protected view into a Presentation, which SaveAs needs.
                    Presentation presentation = protectedViewWindow.Edit();
                    // The third argument of SaveAs is the flag for embedding TrueType fonts in the
                    // output.
                    presentation.SaveAs(output, PpSaveAsFileType.ppSaveAsPDF, Microsoft.Office.Core.MsoTriState.msoCTrue);
                    Log(output + " 암호화파일 변환 성공");
                    presentation.Close();
                    Console.WriteLine("Document... Converted!");
                }
                catch (Exception ex)
                {
                    // Failures are printed and logged, and Quit still runs afterwards.
                    Console.WriteLine(ex.Message);
                    Log("예외발생: " + ex.Message);
                }
            }
            else
            {
                try
                {
                    app.ProtectedViewWindows.Open(input, "fakePasswd", Microsoft.Office.Core.MsoTriState.msoFalse);
                    // ReadOnly, Untitled and WithWindow are all false, so the presentation opens
                    // without a visible window.
                    var presentation = app.Presentations.Open(input, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoFalse);
                    Log(input + " 파일읽기 성공");
                    presentation.SaveAs(output, PpSaveAsFileType.ppSaveAsPDF, Microsoft.Office.Core.MsoTriState.msoCTrue);
                    Log(output + " 파일변환 성공");
                    Console.WriteLine("Document... Converted!");
                }
                catch (Exception ex)
                {
                    // Unlike the password branch, this branch prints the error but does not log
                    // it.
                    Console.WriteLine(ex.Message);
                }
            }

            app.Quit();
        }

        // 로그 파일 생성(실행위치 폴더안에 Logs폴더를 만든다)
        public static void Log(string str)
        {
            // The Logs folder sits under the current working directory, not next to the
            // executable.
            string LOGPATH = Path.Combine(Environment.CurrentDirectory, "Logs");
            DirectoryInfo dirInfo = new DirectoryInfo(LOGPATH);

            // Log files are named from today's date in yyyyMMdd form, so there is one file per
            // day.
            string LOGFILE = Path.Combine(LOGPATH, "Log_" + DateTime.Today.ToString("yyyyMMdd") + ".log");
            FileInfo fileInfo = new FileInfo(LOGFILE);

            string msgValue;

            try
            {
                if (!dirInfo.Exists)
                {
                    System.IO.Directory.CreateDirectory(LOGPATH);
                }

                // Each entry is a millisecond timestamp, a colon, a tab and then the message.
                msgValue = string.Format("{0}: \t{1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), str);

                // A missing file is created by the StreamWriter constructor, and an existing one
                // is appended to. Either way exactly one line is added.
                if (!fileInfo.Exists)
                {
                    using (var sw = new StreamWriter(LOGFILE))
                    {
                        sw.WriteLine(msgValue);
                        sw.Close();
                    }
                }
                else
                {
                    using (StreamWriter sw = File.AppendText(LOGFILE))
                    {
                        sw.WriteLine(msgValue);
                        sw.Close();
                    }
                }
            }
            catch { }
        }
    }
}
