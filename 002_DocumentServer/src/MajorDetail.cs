// The namespace ImporterForm.cs names in a using directive; nothing of it is used, so it stays empty.
namespace MajorDetail
{
}
