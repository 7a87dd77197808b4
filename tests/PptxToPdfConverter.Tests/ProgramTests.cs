/*
 * Checks the converter end to end: the PDFs it writes, its console messages and its daily log
 * file. Each test instance points the process's current directory at its own temporary folder, so
 * relative outputs such as out.pdf and the Logs folder go there, and Dispose removes them. Input
 * decks come from the test assembly's base directory. Each PDF page is compared by its extracted
 * words joined with spaces.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UglyToad.PdfPig;
using Xunit;

namespace PptxToPdfConverter.Tests
{
    // 사용자가 실행하듯 진입점을 임시 작업 폴더에서 부르고 콘솔 출력을 받는다
    public class ProgramTests : IDisposable
    {
        private readonly string previousDirectory = Environment.CurrentDirectory;
        private readonly string workDirectory = Directory.CreateTempSubdirectory().FullName;

        public ProgramTests()
        {
            Environment.CurrentDirectory = workDirectory;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = previousDirectory;
            Directory.Delete(workDirectory, true);
        }

        private static string Input(string name)
        {
            return Path.Combine(AppContext.BaseDirectory, name);
        }

        /// <summary>
        /// Console.Out is shared by the whole process, so the original writer is restored in
        /// finally even when the entry point throws. An exception from the program reaches the
        /// caller wrapped in TargetInvocationException.
        /// </summary>
        private static string Run(params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Assembly.Load("PptxToPdfConverter").EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        // 발표 순서(슬라이드 id 목록)는 파트 이름 순서와 다르다
        private static void AssertSlides(string pdf)
        {
            using (PdfDocument document = PdfDocument.Open(pdf))
            {
                Assert.Equal(new[] { "Charlie slide", "Alpha slide", "Bravo slide" },
                    document.GetPages().Select(p => string.Join(" ", p.GetWords().Select(w => w.Text))));
            }
        }

        private static string LogText()
        {
            // Reads Logs/Log_yyyyMMdd.log, relative to the temporary working folder and named with
            // today's date.
            return File.ReadAllText(Path.Combine("Logs", "Log_" + DateTime.Today.ToString("yyyyMMdd") + ".log"));
        }

        [Fact]
        public void ConvertsPlainDeckWithTwoArguments()
        {
            Assert.Contains("Document... Converted!", Run(Input("plain.pptx"), "out.pdf"));
            AssertSlides("out.pdf");
            Assert.Contains("변환시작", LogText());
            Assert.Contains("파일변환 성공", LogText());
        }

        [Fact]
        public void ProtectedDeckConvertsOnlyWithItsPassword()
        {
            Run(Input("protected.pptx"), "right.pdf", "secret");
            AssertSlides("right.pdf");

            // With a wrong password the same deck must produce no PDF and must log an exception.
            // With the password left out, it must also write nothing.
            Run(Input("protected.pptx"), "wrong.pdf", "wrong");
            Assert.False(File.Exists("wrong.pdf"));
            Assert.Contains("예외발생", LogText());

            Run(Input("protected.pptx"), "none.pdf");
            Assert.False(File.Exists("none.pdf"));
        }

        [Fact]
        public void WrongArgumentCountPrintsUsage()
        {
            Assert.Contains("매개변수가 부족합니다. Pptx2PdfConverter pptx경로 pdf경로", Run(Input("plain.pptx")));
        }

        [Fact]
        public void MissingInputPrintsErrorAndWritesNothing()
        {
            // The error output must contain the full path, resolved against the temporary working
            // folder.
            Assert.Contains(Path.GetFullPath("missing.pptx"), Run("missing.pptx", "out.pdf"));
            Assert.False(File.Exists("out.pdf"));
        }
    }
}
